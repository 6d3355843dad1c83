/*
 * Settings and installers for installing a service assembly (installutil reads them from the
 * service's own .config, not from the installer process's).
 */
using System;
using System.Configuration;
using System.ServiceProcess;

namespace SELDANOR.WindowsServices
{
    public static class ServicesManager
    {
        /// <summary>
        /// The appSettings value of key in the configuration file of assemblyType's assembly; null
        /// when the file or the key is missing.
        /// </summary>
        public static string GetConfigurationValue(string key, Type assemblyType)
        {
            var value = ConfigurationManager.AppSettings[key];
            if (value != null)
                return value;
            try
            {
                var setting = ConfigurationManager.OpenExeConfiguration(assemblyType.Assembly.Location).AppSettings.Settings[key];
                return setting == null ? null : setting.Value;
            }
            catch (ConfigurationErrorsException)
            {
                return null;
            }
        }

        /// <summary>
        /// An installer for the service, shown under its name and started automatically.
        /// </summary>
        public static ServiceInstaller GetServiceInstaller(Type assemblyType, string serviceName)
        {
            return new ServiceInstaller
            {
                ServiceName = serviceName,
                DisplayName = serviceName,
                StartType = ServiceStartMode.Automatic
            };
        }

        public static ServiceProcessInstaller GetServiceProcessInstaller(ServiceAccount account)
        {
            return new ServiceProcessInstaller { Account = account };
        }
    }
}
