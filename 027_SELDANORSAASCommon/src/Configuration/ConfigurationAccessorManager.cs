/*
 * Resolves configuration values in two layers: a key is first looked up through the base
 * accessor's Get, and when that is blank it is read from the settings of a configuration profile.
 * Profiles are fetched from a remote configuration service through a lazily created Consumer and
 * kept in CacheAccessor.Profiles, keyed by profile id. GetCurrentProfileId decides which profile
 * applies, taking it from the request, a process-wide override, app settings or the last default
 * profile fetched. Lookup failures are logged and come back as null or default values rather than
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web;
using SELDANOR.Caching;
using SELDANOR.Common;
using SELDANOR.Logger;
using SELDANOR.SAAS.Configuration.Client;
using SELDANOR.SAAS.Configuration.Entities;
using SELDANOR.Web;

namespace SELDANOR.SAAS.Common.Configuration
{
	public class ConfigurationAccessorManager : BaseConfigurationAccessor
	{
		/// <summary>
		/// Set by SetCurrentProfile; it is static, so the override is shared by every request and
		/// thread in the process.
		/// </summary>
		private static Guid? currentlySetProfileId;
		/// <summary>
		/// Recorded when the service returns a profile marked default, and used as the last
		/// fallback of GetCurrentProfileId.
		/// </summary>
		private static Guid? defaultProfileId = null;
		private static Consumer configurationConsumer;
		private static WebApplication webApplication;
		private static string configurationServiceUrl;

		public static Consumer ConfigurationConsumer
		{
			get
			{
				// Created on first use with the service URL known at that moment; later changes to
				// ConfigurationServiceUrl do not replace a consumer that already exists.
				if (configurationConsumer == null)
				{
					configurationConsumer = new Consumer(ConfigurationServiceUrl);                    
				}
				return configurationConsumer;
			}
			set { configurationConsumer = value; }
		}

		public static WebApplication WebApplication
		{
			get
			{
				if (webApplication == null)
					webApplication = new WebApplication();

				return webApplication;
			}
		}
		
		public static string ConfigurationServiceUrl
		{
			get
			{
				// Only a non-blank URL is cached, so a missing setting is read again on each
				// access.
				if (!string.IsNullOrWhiteSpace(configurationServiceUrl))
				{
					return configurationServiceUrl;
				}

				return configurationServiceUrl = Get("ConfigurationServiceUrl");
			}
			set { configurationServiceUrl = value; }
		}

		public static string GetConfiguration(string key)
		{
			var currentProfile = GetCurrentProfileId();
			var value = Get(key);

			if (!string.IsNullOrWhiteSpace(value))
			{
				return value;
			}

			return GetConfiguration(key, currentProfile);
		}

		/// <summary>
		/// Converts with the type's TypeConverter using the invariant culture. Example: "5" for int
		/// gives 5 and blank gives defaultValue; "abc" logs the key and the error and also gives
		/// defaultValue.
		/// </summary>
		public static T GetConfiguration<T>(string key, T defaultValue)
		{
			var value = GetConfiguration(key);

			try
			{
				return string.IsNullOrWhiteSpace(value) ? defaultValue : (T)System.ComponentModel.TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
			}
			catch (Exception ex)
			{
				Log.Error("Error GetConfiguration key=" + key);
				Log.Error(ex);
			}

			return defaultValue;
		}

		public static T GetConfiguration<T>(string key)
		{
			return GetConfiguration<T>(key, default(T));
		}

		public static string GetConfiguration(string key, Guid? profileId)
		{
			try
			{
				var profile = GetProfile(profileId);

				// A missing profile, a missing settings dictionary or an absent key all give null.
				if (profile == null || profile.Settings == null)
				{
					return null;
				}

				return profile.Settings.ContainsKey(key)
					? profile.Settings[key]
					: null;
			}
			catch (Exception e)
			{
				Log.Error(e);
			}

			return null;
		}

	    public static Profile GetProfile(Guid? profileId = default(Guid?))
	    {
	        try
	        {
                // Null and Guid.Empty both mean the current profile.
                if (profileId.GetValueOrDefault() == Guid.Empty)
				{
                    profileId = GetCurrentProfileId();
				}

				var cachedProfiles = CacheAccessor.Profiles;
				Profile profile = null;
                // A cache hit skips the service call entirely.
                if (cachedProfiles != null && cachedProfiles.ContainsKey(profileId.GetValueOrDefault()))
				{
                    profile = cachedProfiles[profileId.GetValueOrDefault()];
				}

				if (profile == null)
				{
					if (string.IsNullOrWhiteSpace(ConfigurationServiceUrl))
					{
						throw new HandledException("ConfigurationServiceUrl is empty.");
					}

                    // An id that is still empty asks the service for its default profile.
                    var response = profileId.GetValueOrDefault() != Guid.Empty ?
                        ConfigurationConsumer.GetProfile(profileId.GetValueOrDefault()) :
                        ConfigurationConsumer.GetDefaultProfile();

					if (response.Exception != null)
					{
						throw response.Exception;
					}
					
                    profile = response.Data;

					if (profile != null)
					{
						// Remembering the default id lets later calls find it in the cache,
						// because profiles are stored under their own Id rather than the id that
						// was requested.
						if (profile.IsDefault)
						{
							defaultProfileId = profile.Id;
						}

						if (cachedProfiles == null)
						{
							cachedProfiles = new Dictionary<Guid, Profile>();
						}

						// Adds or replaces the entry, then writes the dictionary back so that a
						// newly created one reaches the cache.
						lock (cachedProfiles)
						{
                            if (!cachedProfiles.ContainsKey(profile.Id))
							{
								cachedProfiles.Add(profile.Id, profile);
							}
							else
							{
                                cachedProfiles[profile.Id] = profile;
							}
							CacheAccessor.Profiles = cachedProfiles;
						}
					}
				}

				return profile;
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}

			return null;
		}

		public static void SetCurrentProfile(Guid? profileId)
		{
			currentlySetProfileId = profileId;
		}

		public static Guid? GetCurrentProfileId(bool ignoreCurrentRequest = false)
		{
			try
			{
				Guid profileId = Guid.Empty;
				//If we are currently inside a http request, search for the profileId in the QueryStr or headers
                if (!ignoreCurrentRequest && HttpContext.Current?.Request != null)
				{
					profileId = HttpContext.Current.Request.QueryString["profileId"].ToGuid();
					if (profileId == Guid.Empty)
						profileId = HttpContext.Current.Request.Headers["profileId"].ToGuid();
				}
				
                if(profileId == Guid.Empty)
				{
                    profileId = currentlySetProfileId ?? Guid.Empty;
				}

                if(profileId == Guid.Empty)
				{
                    profileId = ConfigurationManager.AppSettings["profileId"].ToGuid(Guid.Empty);
				}

                if (profileId == Guid.Empty)
				{
                    profileId = defaultProfileId.GetValueOrDefault();
				}

				return profileId;
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}

			return null;
		}
	}
}
