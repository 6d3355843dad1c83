/*
 * Finds, edits and controls installed Windows services by name. The configuration-file methods
 * locate a service's executable through a WMI query on Win32_Service and take its folder. They
 * then pass the joined file path to XmlFileManager for editing. The start and stop methods use
 * ServiceController and block until the service reaches the target state, so RestartService
 * returns only after a full stop and start.
 */
using System;
using System.Linq;
using System.ServiceProcess;

namespace SELDANOR.Deploy.Web.BL
{
    public class WindowsServiceManager
    {
        public void UpdateConfigFile(string serviceName, string configFileName, string nodeName, string elementName, string attributeName, string value)
        {
            var configPath = GetConfigFilePath(serviceName, configFileName);
            // If the service is not found, the path is null and UpdateXmlAttribute throws
            // ArgumentNullException; the appSettings variant below instead returns without
            // changes.
            new XmlFileManager().UpdateXmlAttribute(configPath, nodeName, elementName, attributeName, value);
        }

        public void UpdateConfigAppSettingFile(string serviceName, string configFileName, string key, string value)
        {
            var configPath = GetConfigFilePath(serviceName, configFileName);
            new XmlFileManager().UpdateConfigSetting(key, value, configPath);
        }

        public bool IsServiceInstalled(string serviceName)
        {
            // Matches ServiceName with exact ordinal comparison, so the display name or a
            // different letter case does not match.
            var service = ServiceController.GetServices().FirstOrDefault(el => el.ServiceName == serviceName);
            if(service == null)
                return false;
            return true;
        }

        public string GetConfigFilePath(string serviceName, string configFileName)
        {
            var configPath = string.Empty;
            // Backslashes and single quotes are escaped so the name stays inside the quoted WQL
            // string literal; for example a\b becomes a\\b.
            var escapedServiceName = (serviceName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
            using (var managementObjectSearcher = new System.Management.ManagementObjectSearcher(string.Format("SELECT PathName FROM Win32_Service WHERE Name = '{0}'", escapedServiceName)))
            {
                foreach (var managementObject in managementObjectSearcher.Get())
                {
                    // PathName may be quoted and followed by arguments, so "C:\Svc\app.exe" -k
                    // becomes C:\Svc\app.exe after trimming the leading quote and cutting at the
                    // next one. If several rows come back, the last one wins.
                    configPath = managementObject["PathName"].ToString().TrimStart('"').Split('"')[0];
                }
            }

            if (string.IsNullOrWhiteSpace(configPath))
            {
                return null;
            }

            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(configPath), configFileName);
        }

        public void StartService(string serviceName)
        {
            using (var sc = new ServiceController(serviceName))
            {
                // Only a Stopped service is started; a service in any pending or paused state is
                // left as is.
                if (sc.Status == ServiceControllerStatus.Stopped)
                {
                    sc.Start();
                    sc.Refresh();
                    // Polls every 250 ms until the status is Running, throwing if the service
                    // falls back to Stopped.
                    while (sc.Status != ServiceControllerStatus.Running)
                    {
                        if (sc.Status == ServiceControllerStatus.Stopped)
                            throw new InvalidOperationException(string.Format("Service '{0}' stopped during startup.", serviceName));
                        System.Threading.Thread.Sleep(250);
                        sc.Refresh();
                    }
                }
            }
        }

        public void StopService(string serviceName)
        {
            using (var sc = new ServiceController(serviceName))
            {
                // Only a Running service is stopped, and WaitForStatus without a timeout blocks
                // until the service reports Stopped.
                if (sc.Status == ServiceControllerStatus.Running)
                {
                    sc.Stop();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped);
                }
            }
        }

        public void RestartService(string serviceName)
        {
            StopService(serviceName);
            StartService(serviceName);
        }
    }
}
