/*
 * Exposes web-site and updater-service settings straight from appSettings, reading them again on
 * every access. Nested classes group the keys by their prefix.
 */
using System.Configuration;
using SELDANOR.Common;

namespace SELDANOR.Deploy.Web.BL
{
    public class Configurator
    {
        public class Web
        {
            public static string Url
            {
                get
                {
                    return ConfigurationManager.AppSettings["WEB:URL"];
                }
            }

            public static string Port
            {
                get
                {
                    return ConfigurationManager.AppSettings["WEB:Port"];
                }
            }

            public static string IsSSL
            {
                get
                {
                    return ConfigurationManager.AppSettings["WEB:IsSSL"];
                }
            }

            public static string CompleteUrl
            {
                get
                {
                    var isSSL = DataConverter.ToBoolean(IsSSL);
                    // Example: IsSSL "true", URL "server1" and Port "8080" are joined as https,
                    // then server1, a colon and 8080. A value that converts to false gives http,
                    // and a missing URL or port leaves its part empty.
                    return (isSSL ? "https://" : "http://") + Url + ":" + Port;
                }
            }
        }

        public class Calralia
        {
            public static string UpdaterService
            {
                get
                {
                    return ConfigurationManager.AppSettings["CALRALIA:RelativeUpdateService"];
                }
            }
        }
    }
}
