/*
 * Exposes the deploy master operations as thin delegations to shared singletons.
 * DeployEngine.Instance handles component files, installs, configuration and commands.
 * ComponentInstallationItemHub.Instance pushes log and status messages, and
 * SchedulerEngine.Instance tracks scheduled installations. DatabaseManager and PackageDownloader
 * do the background database and script work. The class holds no state of its own, so every call
 * acts on those shared instances. Database updates, admin data initialization and script downloads
 * are queued on the thread pool, so these calls return before the work runs and progress reaches
 * clients only through hub messages. GetServerId is the one method with its own logic: it
 * registers the calling server in every known environment and returns the id from the current one.
 */
using Newtonsoft.Json;
using SELDANOR.Common;
using SELDANOR.Compression;
using SELDANOR.Data;
using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.Platform.Entities;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Platform.Entities.Hardware;
using SELDANOR.Platform.Entities.Infrastructure;
using SELDANOR.Web;
using SELDANOR.Logger;
using SELDANOR.WindowsServices;
using SELDANOR.Security;
using Environment = SELDANOR.Deploy.Soldavik.DL.Environment;
using SELDANOR.Platform.Entities.Deployment.Requests;
using SELDANOR.Deploy.Soldavik.Realtime;
using SELDANOR.Platform.Entities.SettingsVerification;
using ActionResult = SELDANOR.Platform.Entities.Infrastructure.ActionResult;
using System;
using System.Collections.Generic;
using System.Web;
using System.IO;
using System.Threading;
using SELDANOR.Deploy.Soldavik.ProcessorStreamServiceReference;
using System.ServiceModel;
using SELDANOR.Deploy.Soldavik.SolsaVo.DL;

using SELDANOR.FTP;
using SELDANOR.Tasks;
using SELDANOR.Deploy.Soldavik.ProcessorDatabaseServiceReference;
using SELDANOR.Platform.Entities.CopyAction;

namespace SELDANOR.Deploy.Soldavik.Services
{
    public class DeployMasterService : IDeployMasterService
    {
        #region IDeployMasterService Members

        public DeployMasterService()
        {


        }
        /// <summary>
        /// The optional arguments pass through unchanged, so what a null fileName, stage or
        /// componentName, or isDatabase=false, selects is decided by DeployEngine, not here.
        /// </summary>
        public Stream DownloadComponentFile(Guid componentId, string version, string fileName = null, bool isDatabase = false, string stage = null, string componentName = null)
        {
            return DeployEngine.Instance.GetComponentFileStream(componentId, version, fileName, isDatabase, stage, componentName);
        }

        /// <summary>
        /// Takes the same parameter list as DownloadComponentFile and forwards it to the engine's
        /// size lookup instead of its stream lookup.
        /// </summary>
        public long GetComponentFileSize(Guid componentId, string version, string fileName = null, bool isDatabase = false, string stage = null, string componentName = null)
        {
            return DeployEngine.Instance.GetComponentFileSize(componentId, version, fileName, isDatabase, stage, componentName);
        }

        public void SetComponentInstallationAsFinished(Guid agentInstallationComponentId, string version, bool success)
        {
            DeployEngine.Instance.FinishAgentComponentInstallation(agentInstallationComponentId, version, success);
        }

        public void SetComponentAsStarted(Guid agentInstallationComponentId, bool succes)
        {
            DeployEngine.Instance.SetComponentAsStarted(agentInstallationComponentId, succes);
        }

        /// <summary>
        /// Returns 0 in two different situations: no current environment is configured, or any step
        /// throws. A caller cannot tell these apart from the return value alone.
        /// </summary>
        public int GetServerId(string name, string ip, string calraliaVersion, SELDANOR.Platform.Entities.Hardware.OperatingSystem operatingSystem)
        {
            try
            {
                var cns = Configuration.GetAdminConnectionString();

                // With no current environment there is nothing to take an id from, so the method
                // stops here before loading any environment or touching any environment database.
                if (Configuration.Data.EnvironmentId == Guid.Empty)
                {
                    return 0;
                }

                var envRepo = new EnvironmentsRepository(cns);
                // The environment list is read from the admin database; envRepo is then used to
                // fetch each environment's own connection data inside the loop.
                var envs = new EnvironmentsRepository(cns).GetEnvironments();
                int serverId = 0;
                foreach (var env in envs)
                {
                    var envCns = Configuration.GetConnectionString(envRepo.GetEnvironmentConnectionData(env.Id, true), true);
                    // The server and agent are added or edited in every environment's database,
                    // not just the current one, so one call updates all of them.
                    var agentId = new AgentsRepository(envCns).AddEditServerAndAgent(env.Id, name, ip, calraliaVersion, operatingSystem);

                    // Only the current environment's agent id is kept. For example, with
                    // environments A and B where B is current, both are updated and B's id is
                    // returned. If no listed environment matches, the result stays 0.
                    if (env.Id == Configuration.Data.EnvironmentId)
                        serverId = agentId;
                }
                return serverId;

            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown; control falls through to the final
                // return 0.
                Log.Error(ex);
            }

            return 0;
        }

        public Guid QueueApplicationInstall(ApplicationInstallRequest installRequest)
        {
            return DeployEngine.Instance.QueueApplicationInstall(installRequest);
        }
        /// <summary>
        ///  Queue the database component to be processed
        /// </summary>
        /// <param name="databaseUpdateRequest"></param>
        public void QueueDatabaseUpdate(ApplicationInstallRequest databaseUpdateRequest)
        {
            // Each log entry from the update is forwarded to connected clients as a simple
            // message, with its type cast to int; the trailing false is passed to the engine
            // unchanged.
            DeployEngine.Instance.QueueDatabaseUpdate(databaseUpdateRequest,
                log =>
                {
                    ComponentInstallationItemHub.Instance.SendSimpleMessage(log.Message, (int)log.Type);
                }, false);
        }

        public void ApplicationInstallConfig(ApplyConfigurationRequest installRequest)
        {
            // Same callback pattern as QueueDatabaseUpdate, but logs go out as reapply-config
            // messages, so clients receive them on a different hub message.
            DeployEngine.Instance.ReapplyConfiguration(installRequest, log =>
                ComponentInstallationItemHub.Instance.SendReapplyConfigMessage(log.Message, (int)log.Type));
        }

        public InstallResult GetApplicationInstallResult(Guid installationId)
        {
            return DeployEngine.Instance.GetApplicationInstallResult(installationId);
        }

        public ClientPackage GetClientPackageInfo(ApplicationInstallRequest request)
        {
            return DeployEngine.Instance.GetClientPackageInfo(request);
        }

        public void SendCommand(Guid environmentId, string command, object data)
        {
            DeployEngine.Instance.SendCommand(environmentId, command, data);
        }

        public Stream DownloadFile(string filename)
        {
            // A null, empty or whitespace name returns null without asking the engine, so callers
            // must handle a null stream.
            if (string.IsNullOrWhiteSpace(filename))
                return null;

            return DeployEngine.Instance.GetFile(filename);
        }

        public long GetFileSize(string filename)
        {
            // Mirrors DownloadFile: a blank name yields 0 without an engine lookup.
            if (string.IsNullOrWhiteSpace(filename))
                return 0;

            return DeployEngine.Instance.GetFileSize(filename);
        }

        public List<VerificationMessage> CheckSetting(VerifySettingsRequest setting)
        {
            // A fresh SettingVerificationManager is created for each request; nothing is cached
            // between calls.
            return new SettingVerificationManager().CheckSetting(setting);
        }

        public void UpdateDatabases(ConnectionData connectionData, bool useInitialData)
        {
            // Fire-and-forget: the method returns as soon as the work is queued, and any failure
            // inside UpdateDatabases is not reported back through this call.
            ThreadPool.QueueUserWorkItem(o => DatabaseManager.Instance.UpdateDatabases(connectionData, useInitialData));
        }

        public void InitializeAdminData()
        {
            // Queued the same way as UpdateDatabases, so the caller gets no completion or error
            // signal.
            ThreadPool.QueueUserWorkItem(o => DatabaseManager.Instance.InitializeAdminData());
        }

        public void SetAdminConnectionData(ConnectionData connectionData, ConnectionData logConnectionData, Guid clientId, bool sync)
        {
            DeployEngine.Instance.SetAdminConnectionData(connectionData, logConnectionData, clientId, sync);
        }

        public void SendComponentInstalltionItemStatus(Guid installationComponentItemId, int status, string identifier, string version)
        {
            ComponentInstallationItemHub.Instance.SendMessage(installationComponentItemId, status, identifier, version);
        }

        public void DownloadScripts(Guid environmentId)
        {
            // Script downloads are refused while an install or reconfiguration is running. The
            // check happens before queueing, and the download itself starts later on the thread
            // pool.
            if(DeployEngine.Instance.RunningInstallOrReconfiguration())
            {
                throw new HandledException("There is an install or reconfiguration in progress, please wait...");
            }

            // The null and true arguments are passed through to DownloadScripts as they are;
            // download logs are forwarded to clients as simple messages.
            ThreadPool.QueueUserWorkItem(o => PackageDownloader.Instance.DownloadScripts(environmentId, null, true, log => ComponentInstallationItemHub.Instance.SendSimpleMessage(log.Message, (int)log.Type), null));
        }

        public string GetDeployWebUrl()
        {
            return Configuration.DeployWebUrl;
        }

        public void AddInstallationLog(Guid installationId, string message, int logType)
        {
            ComponentInstallationItemHub.Instance.AddInstallationLog(installationId, message, logType);
        }

        public void AddDatabaseUpdateLog(string database, string version, string message, int logType)
        {
            ComponentInstallationItemHub.Instance.SendUpdateDatabaseMessage(database, version, message, logType);
        }

        public void SendSimpleMessage(string message, int logType)
        {
            ComponentInstallationItemHub.Instance.SendSimpleMessage(message, logType);
        }

        public void SendReapplyConfigMessage(string message, int logType)
        {
            ComponentInstallationItemHub.Instance.SendReapplyConfigMessage(message, logType);
        }

        public void FinishReapplyConfiguration()
        {
            DeployEngine.Instance.FinishReapplyConfiguration();
        }

        public void CheckForScheduledInstallations()
        {
            // Makes the scheduler rediscover scheduled tasks now, rather than waiting for its own
            // timing.
            SchedulerEngine.Instance.DiscoverScheduledTasks();
        }

        public void RemoveScheduledInstallation(Guid scheduledInstallationId)
        {
            SchedulerEngine.Instance.RemoveInstallationFromList(scheduledInstallationId);
        }

        public void DeleteLocalFile(string filePath)
        {
            // Deletes whatever path the caller supplies, through FileHelper.
            FileHelper.DeleteFile(filePath);
        }

        #endregion

    }
}
