/*
 * Reads and writes request cookies through one shared CookiesManagerBase, encrypting most values
 * with a CryptoService whose key comes from the password_encode_key setting. Typed properties and
 * methods pair Encode on write with Decode on read for the culture, nonce, domain, company and
 * profile cookies. Every cookie access is wrapped so that errors are logged and give empty, null
 * or default values instead of throwing. Writes expire DefaultExpirationDays from now unless the
 * caller passes an expiry.
 */
using System;
using SELDANOR.Common;
using SELDANOR.Logger;
using SELDANOR.SAAS.Common.Configuration;
using SELDANOR.Security;

namespace SELDANOR.SAAS.Common.Cookies
{
	public static class CookiesManager
	{
		private static Web.CookiesManagerBase cookiesManagerBase;
		static CookiesManager()
		{
			cookiesManagerBase = new Web.CookiesManagerBase();
		}

        /// <summary>
        /// Blank values skip encryption and are written as given; non-blank ones are encrypted on
        /// write and decrypted on read. DomainName and OnPremiseNonce follow the same pattern.
        /// </summary>
        public static string CultureName
        {
            get
            {
                var value = GetValue(CookieKeys.CultureName);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    value = Decode(value);
                }
                return value;
            }
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    value = Encode(value);
                }

                SetValue(CookieKeys.CultureName, value);
            }
        }

        public static string OnPremiseNonce
        {
            get
            {
                var value = GetValue(CookieKeys.OnPremiseNonce);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    value = Decode(value);
                }
                return value;
            }
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    value = Encode(value);
                }

                SetValue(CookieKeys.OnPremiseNonce, value);
            }
        }

	    public static string DomainName
	    {
		    get
		    {
			    var value = GetValue(CookieKeys.DomainName);
				if (!String.IsNullOrWhiteSpace(value))
				{
					value = Decode(value);
				}
			    return value;
		    }
		    set
		    {
				if (!String.IsNullOrWhiteSpace(value))
				{
					value = Encode(value);
				}

				SetValue(CookieKeys.DomainName, value);
		    }
	    }

		public static Guid? CompanyId
		{
			get
			{
				var value = GetValue(CookieKeys.Company);

				if (!string.IsNullOrEmpty(value))
				{
					value = Decode(value);
				}

				// ToNullableGuid turns the decrypted text into the id; a cookie that fails to
				// decrypt reaches it as an empty string.
				return value.ToNullableGuid();
			}
			set
			{
				if (value != null)
				{
					SetValue(CookieKeys.Company, Encode(value.ToString()));
				}
				else
				{
					// A null Guid? formats as an empty string, so clearing the company writes an
					// empty cookie rather than removing it.
					SetValue(CookieKeys.Company, value.ToString());
				}
			}
		}

        /// <summary>
        /// A cookie that fails to decrypt becomes an empty string, fails TryParse and leaves
        /// Guid.Empty, which is returned as null.
        /// </summary>
        public static Guid? GetProfile()
        {
            try
            {
                var profileValue = GetValue(CookieKeys.Profile);
                if (!string.IsNullOrEmpty(profileValue))
                {
                    profileValue = Decode(profileValue);
                }

                Guid profileId;
                Guid.TryParse(profileValue, out profileId);

                return profileId == Guid.Empty ? (Guid?)null : profileId;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            return null;
        }

		/// <summary>
		/// Only the company cookie is removed; the profile, culture, domain and nonce cookies stay.
		/// </summary>
		public static void RemoveData()
		{
			cookiesManagerBase.Remove(CookieKeys.Company);
		}

        public static void SetProfile(Guid profileId)
        {
            try
            {
                var encodedValue = Encode(profileId.ToString());
                SetValue(CookieKeys.Profile, encodedValue);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

		public static void SetValue(string key, string value, DateTime? expireDate = null)
		{
			try
			{
				// Default expiry uses local time: a write made now expires 30 days later.
				expireDate = expireDate.HasValue ? expireDate : DateTime.Now.AddDays(DefaultExpirationDays);
				cookiesManagerBase.SetValue(key, value, expireDate);
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
		}
		public static string GetValue(string key)
		{
			try
			{
				return cookiesManagerBase.GetValue(key);
			}
			catch (Exception e)
			{
				Log.Error(e);
			}

			// Returns an empty string, not null, on failure.
			return string.Empty;
		}

		public static T GetValueSerialized<T>(string key)
		{
			try
			{
				return cookiesManagerBase.GetValueSerialized<T>(key);
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}

			return default(T);
		}

        public static string Encode(string data)
        {
            if (string.IsNullOrWhiteSpace(data))
            {
                return null;
            }

            // The key is read on every call through the two-layer lookup, so it follows the
            // current profile's settings when no application setting overrides it.
            var key = ConfigurationAccessorManager.GetConfiguration("password_encode_key");
            var cryptoService = new CryptoService { Key = key };
            return cryptoService.Encrypt(data);
        }

        /// <summary>
        /// Blank input gives null; a failed decryption is logged and gives an empty string.
        /// </summary>
        public static string Decode(string data)
        {
            if (string.IsNullOrWhiteSpace(data))
            {
                return null;
            }

            var key = ConfigurationAccessorManager.GetConfiguration("password_encode_key");
            var cryptoService = new CryptoService { Key = key };
            try
            {
                return cryptoService.Decrypt(data);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return string.Empty;
            }
        }

		/// <summary>
		/// Used by SetValue when no expiry is passed.
		/// </summary>
		public const int DefaultExpirationDays = 30;
	}
}
