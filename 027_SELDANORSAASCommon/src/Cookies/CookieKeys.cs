/*
 * Names of the cookies read and written for company, profile, culture, domain and on-premise
 * nonce.
 */
namespace SELDANOR.SAAS.Common.Cookies
{
	public static class CookieKeys
	{
		public const string Company = "SAAS.COMPANY";

		public const string Profile = "SAAS.PROFILE";

		public const string CultureName = "SAAS.CULTURE";

		public const string DomainName = "SAAS.DOMAIN";

        public const string OnPremiseNonce = "SAAS.ONPREMISE.NONCE";
	}
}
