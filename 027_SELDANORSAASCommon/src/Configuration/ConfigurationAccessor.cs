/*
 * Exposes the platform's settings as typed static getters, each reading a key through the
 * inherited GetConfiguration, which takes an application setting first and otherwise the current
 * profile's settings. Most getters pass the raw string through. Others convert it to Guid, int or
 * bool, falling back to a default when the value is blank or cannot be converted. A few build
 * their values from other settings, such as URLs from the base URL and a log4net configuration
 * from a template. The nested Applications class maps application names to ids, partly from
 * settings and partly from fixed Guids, while SetSecurityHeaders edits the current HTTP response's
 * headers according to boolean settings.
 */
using System;
using System.IO;
using SELDANOR.Common;
using SELDANOR.Logger;
using SELDANOR.SAAS.Common.Configuration;
using SELDANOR.Web;

namespace SELDANOR.SAAS.Common.Configuration
{
	public abstract class ConfigurationAccessor : ConfigurationAccessorManager
	{
		#region Platform

		/// <summary>
		/// Converted through the generic GetConfiguration, so a blank or unparseable value gives
		/// Guid.Empty instead of throwing; the Applications getters convert with DataConverter
		/// instead.
		/// </summary>
		public static Guid GetPlatformId()
		{
			return GetConfiguration<Guid>("Platform.Id");
		}

		public static string GetPlatformSecretKey()
		{
			return GetConfiguration("Platform.SecretKey");
		}

		public static Guid GetPlatformWebServiceId()
		{
			return GetConfiguration<Guid>("Platform.WebService.Id");
		}

		public static string GetPlatformWebServiceSecretKey()
		{
			return GetConfiguration("Platform.WebService.SecretKey");
		}

		/// <summary>
		/// Concatenates with no separator, so the result depends on GetBaseUrl ending in a slash;
		/// GetBaseUrl adds one only when a virtual path is set.
		/// </summary>
		public static string GetDefaultADFSRelyingParty()
		{
			return GetBaseUrl() + "Login/ADFSLogin";
		}

		/// <summary>
		/// Blank or non-numeric values give 0.
		/// </summary>
		public static int GetActivationCodeNoDaysActive()
		{
			return GetConfiguration<int>("ActivationCodeNoDaysActive");
		}

		#region Application

		/// <summary>
		/// Most ids here come from settings converted with DataConverter.ToGuid; the ones built
		/// with Guid.Parse are fixed, parsed again on every call and independent of any profile.
		/// </summary>
		public static class Applications
	    {
            public static Guid GetCrmWId()
            {
                return DataConverter.ToGuid(GetConfiguration("CrmW_ID"));
            }

            public static Guid GetSalId()
			{
				return DataConverter.ToGuid(GetConfiguration("Sal_ID"));
			}

			public static Guid GetTimeManagementId()
			{
				return DataConverter.ToGuid(GetConfiguration("Time_ID"));
			}

			public static Guid GetMeId()
			{
				return DataConverter.ToGuid(GetConfiguration("Me_ID"));
			}

			public static Guid GetEvalId()
			{
				return DataConverter.ToGuid(GetConfiguration("Eval_ID"));
			}

			public static Guid GetProjectsId()
			{
				return DataConverter.ToGuid(GetConfiguration("Projects_ID"));
			}

			public static Guid GetCrmId()
			{
				return DataConverter.ToGuid(GetConfiguration("Crm_ID"));
			}

			public static Guid GetFinancialId()
			{
				return DataConverter.ToGuid(GetConfiguration("Financial_ID"));
			}

			public static Guid GetStaffId()
			{
				return DataConverter.ToGuid(GetConfiguration("Staff_ID"));
			}

			public static Guid GetHireId()
			{
				return DataConverter.ToGuid(GetConfiguration("Hire_ID"));
			}

			public static Guid GetAdminId()
			{
				return DataConverter.ToGuid(GetConfiguration("Admin_ID"));
			}

			public static Guid GetTrainingId()
			{
				return DataConverter.ToGuid(GetConfiguration("Training_ID"));
			}

			public static Guid GetPeopleId()
			{
				return DataConverter.ToGuid(GetConfiguration("People_ID"));
			}

	        public static Guid GetDocsId()
	        {
	            return DataConverter.ToGuid(GetConfiguration("Docs_ID"));
	        }   
            
            /// <summary>
            /// Reads Platform_ID, a different key from the outer GetPlatformId, which reads
            /// Platform.Id.
            /// </summary>
            public static Guid GetPlatformId()
	        {
	            return DataConverter.ToGuid(GetConfiguration("Platform_ID"));
	        }

	        public static Guid GetGdprId()
	        {
	            return Guid.Parse("178A6D64-D991-4275-B901-2B714EFEC847");
	        }

			public static Guid GetGuestId()
			{
				return Guid.Parse("77E90A06-AD56-411B-976D-59EA5B5D7E78");
			}

            public static Guid GetCheckInId()
            {
                return Guid.Parse("61066626-C2C7-4AAB-ABDC-EC0BD5CC0EDC");
            }

			public static Guid GetQAId()
			{
				return Guid.Parse("CD4B0FDA-EE50-476C-9BDA-91B15A24EB67");
			}
		    public static Guid GetWordAddinId()
		    {
                return Guid.Parse("E323A88F-CB92-424C-9257-7CF12838FCC9");
		    }

		    public static Guid GetRSTimeLoggerId()
		    {
                return Guid.Parse("B68BCB73-0E73-4339-8490-1F39F152AA56");
		    }

		    public static Guid GetSALNetId()
		    {
                return Guid.Parse("26E02E88-0D66-4EAA-B135-01F78F3F5E53");
            }
            /// <summary>
            /// The key name BugetareAppId is read as is, so the settings must use exactly that
            /// name.
            /// </summary>
            public static Guid GetBudgetId()
		    {
                return DataConverter.ToGuid(GetConfiguration("BugetareAppId"));
            }
	    }
        #endregion

		public static string GetApplicationName()
		{
			return GetConfiguration("APPLICATION_NAME");
		}
		#endregion
		/// <summary>
		/// Appends the virtual path and a trailing slash only when the path is set. Example:
		/// BaseUrl X/ with virtual path app gives X/app/; with a blank path it gives X/ unchanged.
		/// </summary>
		public static string GetBaseUrl()
		{
			var applicationVirtualPath = GetApplicationVirtualPath();
			
			return GetConfiguration("BaseUrl") + (string.IsNullOrWhiteSpace(applicationVirtualPath) ? string.Empty : applicationVirtualPath + "/");
		}

		public static string GetApplicationVirtualPath()
		{
			return GetConfiguration("ApplicationVirtualPath");
		}

		public static string GetEmailNTServiceName()
		{
			return GetConfiguration("SELDANOR.EmailSender.ServiceName");
		}

		public static string GetQueueProcessorServiceName()
		{
			return GetConfiguration("QueueProcessorService");
		}

		/// <summary>
		/// Blank gives null and a rooted path is returned as is. A relative one such as Templates
		/// is joined to the application path, or stays relative when no application path is
		/// available.
		/// </summary>
		public static string GetEmailTemplatesPath()
		{
			var path = GetConfiguration("EmailTemplatesPath");
			if (string.IsNullOrWhiteSpace(path))
			{
				return null;
			}

			if (Path.IsPathRooted(path))
			{
				return path;
			}

			var appPath = GetApplicationPath();

			if (!string.IsNullOrWhiteSpace(appPath))
			{
				path = Path.Combine(appPath, path);
			}

			return path;
		}


		/// <summary>
		/// Both connection-parameter limits default to 5 when the setting is blank or not an
		/// integer.
		/// </summary>
		public static int GetMaxAllowedConnectionParameters()
		{
			return GetConfiguration<int>("SELDANOR.SAAS.WebService.MaxAllowedConnectionParameters", 5);
		}

		public static int GetMaxConnectionParameterLength()
		{
			return GetConfiguration<int>("SELDANOR.SAAS.WebService.MaxConnectionParameterLength", 5);
		}

		public static string GetSMTPPassword()
		{
			return GetConfiguration("SMTPPassword");
		}

		/// <summary>
		/// The type argument is inferred from the default, so this is the generic overload: blank
		/// or invalid values give 0.
		/// </summary>
		public static int GetSMTPPort()
		{
			return GetConfiguration("SMTPPort", 0);
		}

		public static string GetSMTPServer()
		{
			return GetConfiguration("SMTPServer");
		}

		public static string GetSMTPUser()
		{
			return GetConfiguration("SMTPUser");
		}
		/// <summary>
		/// Both flags default to false when the setting is missing or not a valid boolean.
		/// </summary>
		public static bool GetUseSSL()
		{
			return GetConfiguration("UseSSL", false);
		}
		public static bool GetUseSubdomains()
		{
			return GetConfiguration("UseSubdomains", false);
		}

		public static int GetWebFormsCookieExpirationDays()
		{
			return GetConfiguration("WebFormsCookieExpirationDays", 0);
		}

		public static string GetTenantServerLocatorUrl()
		{
			return GetConfiguration("TenantServerLocatorUrl");
		}

		/// <summary>
		/// Relative URIs are accepted. When parsing fails, the value is logged at info level and
		/// null is returned, because TryCreate leaves its out value null.
		/// </summary>
		public static Uri GetHireCrawlerUrl()
		{
			var url = GetConfiguration("SELDANOR.SAAS.Hire.Crawler.Url");
			if (string.IsNullOrWhiteSpace(url))
			{
				return null;
			}

			Uri uri = null;
			if (!Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out uri))
			{
				Log.Info(@"Unable to parse setting 'SELDANOR.SAAS.Hire.Crawler.Url' with value {0}", url);
			}

			return uri;
		}

		public static string GetLDAPServiceUrl()
		{
			return GetConfiguration("LDAPServiceUrl");
		}

		public static string GetSAASServiceUrl()
		{
			return GetConfiguration("SAASServiceUrl");
		}

		public static string GetSAASSecurityServiceUrl()
		{
			return GetConfiguration("SAASSecurityServiceUrl");
		}

		public static string GetSAASWorkflowServiceUrl()
		{
			return GetConfiguration("SAASWorkflowServiceUrl");
		}

        public static string GetPMApiUrl()
        {
            return GetConfiguration("PMAPIUrl");
        }

		public static string GetPMIndexingApiUrl()
		{
			return GetConfiguration("PMIndexingAPIUrl");
		}

		public static string GetLoggerUrl()
		{
			return GetConfiguration("LoggerUrl");
		}

		public static string GetSAASUrl()
		{
			return GetConfiguration("SAASUrl");
		}

		/// <summary>
		/// The origin is appended as given, as a utm_source query parameter. Example: SAASUrl Y/
		/// with origin SAAS gives Y/Register?utm_source=SAAS; a blank origin gives Y/Register.
		/// </summary>
		public static string GetSAASRegisterUrl(string origin = "")
		{
			var registerUrl = GetSAASUrl() + "Register";

			if (!string.IsNullOrWhiteSpace(origin))
			{
				registerUrl = registerUrl + "?utm_source=" + origin;
			}

			return registerUrl;
		}

		public static string GetSAASRedirectUrl()
		{
			return GetConfiguration("SAASRedirectUrl");
		}

		public static string GetSAASDatabaseName()
		{
			return GetConfiguration("SAASDatabaseName");
		}

		/// <summary>
		/// Returns null unless both the template and its connection string are set, then fills the
		/// CONNECTIONSTRING, LEVEL and BUFFERSIZE placeholders. Level defaults to ALL and buffer
		/// size to 1.
		/// </summary>
		public static string GetLog4Net()
		{
			var log4net = GetConfiguration("Log4Net");

			if (string.IsNullOrWhiteSpace(log4net))
			{
				return null;
			}

			var connectionString = GetConfiguration("Log4Net.ConnectionString");

			if (string.IsNullOrWhiteSpace(connectionString))
			{
				return null;
			}

			log4net = log4net.Replace("[CONFIG:CONNECTIONSTRING]", connectionString);

			var level = GetConfiguration("Log4Net.Level", "ALL");

			log4net = log4net.Replace("[CONFIG:LEVEL]", level);

			var bufferSize = GetConfiguration("Log4Net.BufferSize", 1);

			log4net = log4net.Replace("[CONFIG:BUFFERSIZE]", bufferSize.ToString());

			return log4net;
		}

		public static Guid GetSAASDatabaseInstanceId()
		{
			return GetConfiguration<Guid>("SAASDatabaseInstanceId");
		}

		/// <summary>
		/// Must run while the response can still be changed; outside a request, or when headers are
		/// unavailable, it does nothing.
		/// </summary>
		public static void SetSecurityHeaders()
		{
            if(System.Web.HttpContext.Current?.Response?.Headers == null)
            {
		        return;
		    }

            var headers = System.Web.HttpContext.Current.Response.Headers;

            // Strips the headers that reveal server and framework versions before any configured
            // ones are added.
            headers.Remove("X-Powered-By");
            headers.Remove("X-AspNet-Version");
            headers.Remove("X-AspNetMvc-Version");
            headers.Remove("Server");

		    // Controller route value of the current request, null when the route has none.
		    var currentController = System.Web.HttpContext.Current.Request.RequestContext.RouteData.Values["controller"]?.ToString();

            // Each header below is added only when its boolean setting converts to true; a missing
            // setting reads as false.
            if (GetConfiguration<bool>("Headers.DisableXFrame"))
			{
			    // Skipped for the CareerPage controller, compared case-insensitively, so those
			    // pages get no same-origin framing limit.
			    if (string.IsNullOrWhiteSpace(currentController) || !currentController.Equals("CareerPage", StringComparison.OrdinalIgnoreCase))
			    {
			        System.Web.HttpContext.Current.Response.Headers.Add("X-Frame-Options", "SAMEORIGIN");
			    }
			}

            if (GetConfiguration<bool>("Headers.EnableStrictSecurity"))
			{
                // A max-age of 31536000 seconds is 365 days, applied to subdomains too.
                System.Web.HttpContext.Current.Response.Headers.Add("Strict-Transport-Security", "max-age=31536000; includeSubDomains;");
            }

            if (GetConfiguration<bool>("Headers.EnableContentSecurityPolicy"))
			{
                System.Web.HttpContext.Current.Response.Headers.Add("Content-Security-Policy", "default-src 'self'");
            }

            if (GetConfiguration<bool>("Headers.X-Content-Type-Options.NoSniff"))
			{
                System.Web.HttpContext.Current.Response.Headers.Add("X-Content-Type-Options", "nosniff");
            }
			// A true value of this setting adds a Referrer-Policy of no-referrer.
			if (GetConfiguration<bool>("Headers.DisableReferrer-Policy"))
			{
			    System.Web.HttpContext.Current.Response.Headers.Add("Referrer-Policy" , "no-referrer");
			}
        }
	}
}
