/*
 * Shared constants: a query and header name, a default origin, exception codes, and fixed Guids
 * for the platform application, authentication types and known configuration profiles.
 */
using System;

namespace SELDANOR.SAAS.Common.Configuration
{
	public static class Constants
	{
	    /// <summary>
	    /// Same text as the name GetCurrentProfileId reads from the query string, headers and app
	    /// settings, although that code uses its own literal.
	    /// </summary>
	    public const string ProfileId = "profileId";
	    public const string DefaultOrigin = "SAAS";
	    public const int IsInCloudExceptionCode = 777;
	    public const int UserEmailNotConfirmedExceptionCode = 100;

		#region Platform

		public static readonly Guid PlatformApplicationId = Guid.Parse("9FB1D3A1-28DF-4D1F-B59E-09C4DAAC2AFC");
        public static class AuthenticationTypesIds
		{
			public static Guid CNP = Guid.Parse("2276B56C-2C55-4EB9-B9FE-2F00651A6F1A");
			public static Guid Email = Guid.Parse("C1A0380F-0534-4F3B-B2A8-01F4DAC1C8D2");
			public static Guid TOTP = Guid.Parse("17138FBC-5FB9-42E4-8A0D-B30E59822BF6");
		}

		#endregion

		public static class Profiles
		{
			public static Guid DefaultProfile = Guid.Parse("D1CD81CE-36A7-476D-8FF3-9E8253A243D8");
			public static Guid DebugProfile = Guid.Parse("170355DE-A0BA-4F1A-8D2D-14A638072604");
		    public static Guid SSOProfile = Guid.Parse("B01B13C2-A65A-46C6-B384-0C9C5F7FC7DA");
        }
	}
}
