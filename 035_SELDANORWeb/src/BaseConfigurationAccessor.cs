/*
 * Reads the application's own settings (appSettings of web.config / app.config).
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Web.Hosting;

namespace SELDANOR.Web
{
    public class BaseConfigurationAccessor
    {
        public static string Get(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// The setting converted to T (invariant culture); defaultValue when it is missing, blank or
        /// does not convert.
        /// </summary>
        public static T Get<T>(string key, T defaultValue)
        {
            var value = Get(key);
            if (string.IsNullOrWhiteSpace(value))
                return defaultValue;
            try
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// The physical folder of the web application, or the program's base folder outside a web host.
        /// </summary>
        public static string GetApplicationPath()
        {
            return (WebApplication.IsHosted ? HostingEnvironment.ApplicationPhysicalPath : null) ?? AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
