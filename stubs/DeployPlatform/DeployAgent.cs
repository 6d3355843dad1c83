/*
 * Stands in for the deploy agent ("slave") that runs on each server of an environment:
 *   IDeploySlaveService (http://<agent>:<port>/services/DeploySlaveService/) - 009 DeploySlaveServiceReference
 * Only the operations 009 calls. It works on this machine's folders: a component is installed by
 * downloading its package from the deploy master (DownloadComponentFile), checking the package hash
 * the master sent and unzipping it into the component's folder on this agent (AgentComponents
 * DeployRootPath/DeployRelativePath, read from the environment database named by the request), and
 * the agent then calls the master back as a real agent does (012 DeployMasterServiceClient).
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel;
using SELDANOR.Data;
using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.Deploy.SoldavikServiceCommunicator.SoldavikService;
using SELDANOR.Logger;
using SELDANOR.Platform.Entities.Deployment.Requests;
using SELDANOR.Platform.Entities.SettingsVerification;
using SELDANOR.Security;
using Environment = System.Environment;

namespace DeployPlatform
{
    [ServiceContract(Name = "IDeploySlaveService", Namespace = "http://www.vendor.example")]
    public interface IDeploySlaveService
    {
        [OperationContract] void InstallComponent(InstallRequest request);
        [OperationContract] void InstallConfig(InstallConfigurationRequest request);
        [OperationContract] void UninstallComponent(UninstallRequest request);
        [OperationContract] void StartComponent(StartComponentRequest request);
        [OperationContract] void SendCommand(SendCommandRequest request);
        [OperationContract] VerificationMessage CheckSetting(VerifySettingsRequest request);
        [OperationContract] void SetOfflineSite(ConnectionData connectionData, Guid installationId, List<Guid> componentIds, bool toDelete);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, IncludeExceptionDetailInFaults = true)]
    public class DeployAgent : IDeploySlaveService
    {
        /// <summary>Address of the deploy master's DeployMasterService, as an agent's configuration holds it.</summary>
        public static string MasterUrl { get; set; }

        /// <summary>EF connection string with [INSTANCE] [DATABASE] [USERNAME] [PASSWORD], as the master's APP:ConnectionStringTemplate.</summary>
        public static string ConnectionStringTemplate { get; set; } = ConfigurationManager.AppSettings["APP:ConnectionStringTemplate"];

        /// <summary>Folder of this agent's own files (commands.log, agent.log).</summary>
        public static string Folder { get; set; }

        public void InstallComponent(InstallRequest request)
        {
            Run(() =>
            {
                var version = request.VersionsToInstall.Last();
                bool success = false;
                try
                {
                    var folder = ComponentFolder(request.ConnectionData, request.AgentId, request.ComponentId);
                    var package = DownloadPackage(request.ComponentId, version.Version);
                    if (!string.IsNullOrWhiteSpace(version.PackageHash) && version.PackageHash != Hash(package))
                        throw new InvalidDataException("Package hash mismatch for component " + request.ComponentId + " version " + version.Version);

                    Directory.CreateDirectory(folder);
                    using (var zip = ZipFile.OpenRead(package))
                    {
                        foreach (var entry in zip.Entries.Where(el => el.Name.Length > 0))
                        {
                            var target = Path.Combine(folder, entry.FullName);
                            Directory.CreateDirectory(Path.GetDirectoryName(target));
                            entry.ExtractToFile(target, true);
                        }
                    }
                    File.Delete(package);
                    success = true;
                }
                catch (Exception ex)
                {
                    Error(ex);
                }
                Master(client => client.SetComponentInstallationAsFinished(request.AgentComponentInstallationId, version.Version, success));
            });
        }

        public void InstallConfig(InstallConfigurationRequest request)
        {
            Run(() =>
            {
                try
                {
                    // Configuration files of the installed version are written again from its package.
                    var folder = ComponentFolder(request.ConnectionData, request.AgentId, request.ComponentId);
                    var package = DownloadPackage(request.ComponentId, request.Version.Version);
                    using (var zip = ZipFile.OpenRead(package))
                    {
                        foreach (var entry in zip.Entries.Where(el => el.Name.EndsWith(".config", StringComparison.OrdinalIgnoreCase)))
                            entry.ExtractToFile(Path.Combine(folder, entry.FullName), true);
                    }
                    File.Delete(package);
                }
                catch (Exception ex)
                {
                    Error(ex);
                }
                Master(client => client.FinishReapplyConfiguration());
            });
        }

        public void UninstallComponent(UninstallRequest request)
        {
            // The component's installed folder on this machine is removed.
            var folder = ComponentFolder(request.ConnectionData, request.AgentId, request.ComponentId);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        public void StartComponent(StartComponentRequest request)
        {
            Run(() =>
            {
                bool started = false;
                try
                {
                    var agentComponent = AgentComponent(request.ConnectionData, request.AgentId, request.ComponentId);
                    var folder = ComponentFolder(agentComponent);
                    // A component starts when its installed folder holds the installed files.
                    started = Directory.Exists(folder) && Directory.EnumerateFileSystemEntries(folder).Any();
                }
                catch (Exception ex)
                {
                    Error(ex);
                }
                Master(client => client.SetComponentAsStarted(request.AgentComponentInstallationId, started));
            });
        }

        /// <summary>Records what it receives, one line per agent and command, in <see cref="Folder"/>/commands.log.</summary>
        public void SendCommand(SendCommandRequest request)
        {
            Directory.CreateDirectory(Folder);
            lock (typeof(DeployAgent))
                File.AppendAllText(Path.Combine(Folder, "commands.log"),
                    $"{DateTime.Now:s}\t{request.AgentId}\t{request.Command}\t{request.BatchId}\t{request.Data}{Environment.NewLine}");
        }

        public VerificationMessage CheckSetting(VerifySettingsRequest request)
        {
            bool ok;
            switch (request.Type)
            {
                case ProfileSettingType.Path:
                    ok = Directory.Exists(request.Value);
                    break;
                case ProfileSettingType.Http:
                case ProfileSettingType.Netwrok:
                    ok = Uri.TryCreate(request.Value, UriKind.Absolute, out var uri) && CanConnect(uri.Host, uri.Port);
                    break;
                default:
                    ok = !string.IsNullOrWhiteSpace(request.Value);
                    break;
            }
            return new VerificationMessage
            {
                Message = $"{request.Value} {(ok ? "is valid" : "is not valid")} on {Environment.MachineName}",
                Type = ok ? LogEntryTypes.Info : LogEntryTypes.Error
            };
        }

        public void SetOfflineSite(ConnectionData connectionData, Guid installationId, List<Guid> componentIds, bool toDelete)
        {
            var connectionString = ConnectionString(connectionData);
            var agentComponents = new AgentsRepository(connectionString).GetAgents(includeComponents: true)
                .SelectMany(el => el.AgentComponents).Where(el => componentIds == null || componentIds.Contains(el.ComponentId)).ToList();
            foreach (var folder in agentComponents.Select(ComponentFolder).Where(Directory.Exists))
            {
                var page = Path.Combine(folder, "app_offline.htm");
                if (toDelete)
                    File.Delete(page);
                else
                    File.WriteAllText(page, "<html><body>Installation " + installationId + " in progress.</body></html>");
            }
        }

        /// <summary>
        /// The agent's work after it answered, on a thread of its own: a pooled thread may carry an ambient transaction
        /// scope left by Mono's WCF channels (see StandIns.TcpStreamed), which the agent's database reads would enlist in.
        /// </summary>
        private static void Run(System.Action work)
        {
            new System.Threading.Thread(() => work()) { IsBackground = true }.Start();
        }

        /// <summary>The agent's log: <see cref="Folder"/>/agent.log.</summary>
        private static void Error(Exception ex)
        {
            Log.Error(ex);
            Directory.CreateDirectory(Folder);
            lock (typeof(DeployAgent))
                File.AppendAllText(Path.Combine(Folder, "agent.log"), $"{DateTime.Now:s} {ex}{Environment.NewLine}");
        }

        private static bool CanConnect(string host, int port)
        {
            try
            {
                using (var client = new System.Net.Sockets.TcpClient())
                    return client.ConnectAsync(host, port).Wait(5000) && client.Connected;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string ConnectionString(ConnectionData connectionData)
        {
            if (connectionData == null)
                throw new ArgumentNullException(nameof(connectionData), "The request names no environment database.");
            return ConnectionStringTemplate
                .Replace("[INSTANCE]", connectionData.Instance).Replace("[DATABASE]", connectionData.Database)
                .Replace("[USERNAME]", connectionData.Username).Replace("[PASSWORD]", connectionData.Password);
        }

        private static AgentComponent AgentComponent(ConnectionData connectionData, Guid agentId, Guid componentId)
        {
            return new AgentsRepository(ConnectionString(connectionData)).GetAgentComponentByComponentId(componentId).Single(el => el.AgentId == agentId);
        }

        private static string ComponentFolder(ConnectionData connectionData, Guid agentId, Guid componentId)
        {
            return ComponentFolder(AgentComponent(connectionData, agentId, componentId));
        }

        private static string ComponentFolder(AgentComponent agentComponent)
        {
            return Path.Combine(agentComponent.DeployRootPath, agentComponent.DeployRelativePath ?? string.Empty);
        }

        private static string DownloadPackage(Guid componentId, string version)
        {
            var file = Path.Combine(Path.GetTempPath(), "deploy-agent-" + Guid.NewGuid().ToString("N") + ".zip");
            Master(client =>
            {
                using (var stream = client.DownloadComponentFile(componentId, version, null, false, null, null))
                using (var output = File.Create(file))
                {
                    if (stream == null)
                        throw new FileNotFoundException("The master has no package for component " + componentId + " version " + version);
                    stream.CopyTo(output);
                }
            });
            return file;
        }

        private static string Hash(string file)
        {
            using (var stream = File.OpenRead(file))
                return new HashService(HashServiceProviderEnum.SHA256).Encrypt(stream);
        }

        private static void Master(Action<DeployMasterServiceClient> call)
        {
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue, TransferMode = TransferMode.Streamed, SendTimeout = TimeSpan.FromMinutes(10) };
            var client = new DeployMasterServiceClient(binding, new EndpointAddress(MasterUrl));
            try
            {
                call(client);
                client.Close();
            }
            catch (Exception ex)
            {
                client.Abort();
                Error(ex);
            }
        }
    }
}
