/*
 * Puts a site into an offline state on deployment agents before a deploy and takes it out again
 * afterwards. The stored "Deployment.Offline.ZipLocation" setting gates SendPreDeployCommand: if
 * it is blank, nothing is downloaded or sent. SendPreDeployCommand loads the agent list into a
 * field, may download the offline zip over FTP, and tells each agent which components to set
 * offline. SendPostDeployCommand reuses that same agent list to undo the change, so it must be
 * called after SendPreDeployCommand on the same instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELDANOR.Common;
using SELDANOR.Data;
using SELDANOR.Deploy.Soldavik.DeploySlaveServiceReference;
using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.FTP;
using SELDANOR.Platform.Entities;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Platform.Entities.Deployment.Requests;
using SELDANOR.Web;

namespace SELDANOR.Deploy.Soldavik
{
    public class OfflinePageManager
    {
        private string ProvideConnectionString;
        /// <summary>
        /// Filled only by SendPreDeployCommand; it stays null until then, so SendPostDeployCommand
        /// does nothing on a fresh instance.
        /// </summary>
        private List<Agent> agents;

        /// <summary>
        /// Because of short-circuiting, the enabled setting is read from the database only when
        /// Configuration.SetIISOffline is true; each read of this property runs a new query.
        /// </summary>
        public bool ShouldUseOfflinePage => Configuration.SetIISOffline && GetShouldUseOffline();

        public string ConnectionString { get; private set; }

        /// <summary>
        /// Builds a new ConnectionData on every access from the provider part of the connection
        /// string, and throws ArgumentNullException when that part is blank.
        /// </summary>
        public ConnectionData ConnectionData => !string.IsNullOrWhiteSpace(ProvideConnectionString) ? new ConnectionData(ProvideConnectionString) : throw new ArgumentNullException(nameof(ProvideConnectionString));

        private Platform.Entities.FTPServer ftpConnection;

        private Platform.Entities.Deployment.Requests.ApplicationInstallRequest applicationInstallRequest;

        /// <summary>
        /// connectionString is an Entity Framework entity connection string; the full string is
        /// kept for the repositories, and the inner provider connection string is extracted for
        /// ConnectionData.
        /// </summary>
        public OfflinePageManager(string connectionString, Platform.Entities.FTPServer ftpConnection, Platform.Entities.Deployment.Requests.ApplicationInstallRequest appInstallRequest)
        {
            ConnectionString = connectionString;

            var entityConnectionStringBuilder = new System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder(connectionString);
            ProvideConnectionString = entityConnectionStringBuilder.ProviderConnectionString;

            this.ftpConnection = ftpConnection;
            applicationInstallRequest = appInstallRequest;
        }

        /// <summary>
        /// The zip location setting is a relative directory used twice: on the FTP server it
        /// locates "app_offline.zip", and under Configuration.DownloadPath it names the local
        /// target folder, which is created if it does not exist.
        /// </summary>
        public void DownloadZip(Platform.Entities.FTPServer ftpConnection)
        {
            var offlineZipDirectory = GetOfflineZipLocation();

            if (string.IsNullOrWhiteSpace(offlineZipDirectory))
            {
                return;
            }

            var destination = Path.Combine(Configuration.DownloadPath, offlineZipDirectory);

            if (!Directory.Exists(destination))
            {
                Directory.CreateDirectory(destination);
            }

            InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, "Downloading offline zip", Platform.Entities.Deployment.InstallLogTypes.Soldavik, applicationInstallRequest.ComponentId.ToString());

            var ftpClient = new FTPClient(ftpConnection.Host, ftpConnection.Username, ftpConnection.Password);

            ftpClient.DownloadFile(Path.Combine(offlineZipDirectory, "app_offline.zip"), destination, (percent) =>
            {

                // The carriage return rewrites the same console line on each progress callback,
                // and the WriteLine after the download ends that line.
                Console.Write("\rProgress: {0}%", (int)percent);
            });

            Console.WriteLine();
        }

        public void SendPreDeployCommand(List<SELDANOR.Platform.Entities.Deployment.Component> components)
        {
            if (string.IsNullOrWhiteSpace(GetOfflineZipLocation()))
            {
                return;
            }

            var repository = new SELDANOR.Deploy.Soldavik.DL.AgentsRepository(ConnectionString);
            // Stored in the field so SendPostDeployCommand contacts the same agents.
            agents = repository.GetAgents();

            if (agents == null || !agents.Any())
            {
                return;
            }

            // Agents are still told to go offline when this is false; only the zip download is
            // skipped.
            if (ShouldUseOfflinePage)
            {
                DownloadZip(ftpConnection);
            }

            // Keeps the ids of components whose Settings contain "HasOfflineFile" and whose value
            // converts to true; for example, A with "HasOfflineFile" set to true and B with null
            // Settings give [A.Id].
            var componentsToSetOffline = components.Where(el => el.Settings != null && el.Settings.ContainsKey("HasOfflineFile") && el.Settings["HasOfflineFile"].ToBoolean()).Select(el => el.Id).ToList();

            InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, $"Found {componentsToSetOffline.Count} components to set offline.", Platform.Entities.Deployment.InstallLogTypes.Soldavik, applicationInstallRequest.ComponentId.ToString());

            foreach (var agent in agents)
            {
                InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, "Sending set offline command to " + agent.IP, Platform.Entities.Deployment.InstallLogTypes.Soldavik, applicationInstallRequest.ComponentId.ToString());

                UsingServiceClient.Do(AgentCommunicator.BuildAgentServiceConsumer(agent.IP), (DeploySlaveServiceClient client) =>
                {
                    // InstallationId must have a value, or .Value throws
                    // InvalidOperationException; toDelete false sends the component list to set
                    // offline.
                    client.SetOfflineSiteAsync(ConnectionData, applicationInstallRequest.InstallationId.Value, componentsToSetOffline, toDelete: false);
                });
            }
        }

        public void SendPostDeployCommand()
        {
            if (agents == null || !agents.Any())
            {
                return;
            }

            foreach (var agent in agents)
            {
                InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, "Sending set online command to " + agent.IP, Platform.Entities.Deployment.InstallLogTypes.Soldavik, applicationInstallRequest.ComponentId.ToString());

                UsingServiceClient.Do(AgentCommunicator.BuildAgentServiceConsumer(agent.IP), (DeploySlaveServiceClient client) =>
                {
                    // toDelete true with a null component list is the call that takes the site
                    // back online.
                    client.SetOfflineSiteAsync(ConnectionData, applicationInstallRequest.InstallationId.Value, null, toDelete: true);
                });
            }
        }

        private string GetOfflineZipLocation()
        {
            var settingsRepository = new SELDANOR.Deploy.Soldavik.DL.SettingsRepository(ConnectionString);
            return settingsRepository.GetSetting("Deployment.Offline.ZipLocation");
        }

        private bool GetShouldUseOffline()
        {
            var settingsRepository = new SELDANOR.Deploy.Soldavik.DL.SettingsRepository(ConnectionString);
            return settingsRepository.GetSetting("Deployment.Offline.Enabled").ToBoolean();
        }
    }
}
