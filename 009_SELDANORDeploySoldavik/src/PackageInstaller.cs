/*
 * Runs one application installation from start to finish. It checks the SQL Server version and
 * gets a deploy package, either from the deploy service or from a .dpackage file. It filters and
 * orders the package's components into componentsToInstall, then sends install commands to agents
 * one component at a time. Agents reply through FinishAgentComponentInstallation, which counts
 * down the outstanding replies and calls SendNextComponentToInstall when none remain. When the
 * list ends or a blocking component fails, StartComponents sends start commands for non-database
 * components, and SetComponentAsStarted collects their replies. FinishInstallation then records
 * the outcome, sends the report email and invokes the callback; the shared fields that hold this
 * state are reset by InstallPackage, which must run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using HandlebarsDotNet;
using Newtonsoft.Json;
using SELDANOR.Common;
using SELDANOR.Common.Extensions;
using SELDANOR.Data;
using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.Deploy.Soldavik.DeployServiceReference;
using SELDANOR.Deploy.Soldavik.DeploySlaveServiceReference;
using SELDANOR.Deploy.Soldavik.PlatformServicesServiceReference;
using SELDANOR.Deploy.Soldavik.Realtime;
using SELDANOR.Excel;
using SELDANOR.Excel.Entities;
using SELDANOR.Logger;
using SELDANOR.Mailer;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Platform.Entities.Deployment.Requests;
using SELDANOR.Security;
using SELDANOR.Web;
using Component = SELDANOR.Platform.Entities.Deployment.Component;
using ComponentVersion = SELDANOR.Platform.Entities.Deployment.ComponentVersion;

namespace SELDANOR.Deploy.Soldavik
{
    /// <summary>
    /// Holds the state of one installation run, which is shared across the asynchronous agent
    /// replies that arrive through the public Finish and SetComponentAsStarted methods.
    /// </summary>
    public class PackageInstaller
    {
        /// <summary>
        /// Position in componentsToInstall of the component being installed. -1 means nothing has
        /// been sent yet; SendNextComponentToInstall increments it before each send.
        /// </summary>
        private int currentComponentIndex = -1;
        private ApplicationInstallRequest applicationInstallRequest;
        /// <summary>
        /// Maps each agent component installation id to the agent it was sent to, so that replies
        /// and start commands can find the agent's name and IP.
        /// </summary>
        private Dictionary<Guid, Agent> agentsToAgentInstallComponent;
        private List<Agent> agents;
        /// <summary>
        /// Ordered work list. For a non-database component it holds one entry per version. For a
        /// database component under the new database deploy it holds a single entry, and the
        /// version list is resolved per database at send time.
        /// </summary>
        private List<InstalledComponent> componentsToInstall;
        /// <summary>
        /// Every install request sent during this run. Replies are matched against it, and
        /// StartComponents walks it to start the installed components.
        /// </summary>
        private List<InstallRequest> installRequests;
        public DeployPackage DeployPackage { get; private set; }
        private string connectionString;
        /// <summary>
        /// Number of install requests for the current component that are still waiting for a reply.
        /// When it drops to zero, the next component is sent.
        /// </summary>
        private int noAgentsWaitingResponseFrom;
        /// <summary>
        /// Number of start commands sent by StartComponent minus the replies received in
        /// SetComponentAsStarted.
        /// </summary>
        private int noComponentsToStart;
        /// <summary>
        /// Receives the final InstallResult from FinishInstallation.
        /// </summary>
        private Action<InstallResult> callback;
        private OfflinePageManager offlinePageManager;
        /// <summary>
        /// Set per run by InstallPackage and cleared by FinishInstallation. It chooses the
        /// database-only hub messages.
        /// </summary>
        private bool onlyDatabases;

        /// <summary>
        /// Only stores the request and callback and builds the connection string from the request's
        /// ConnectionData; no service or database is contacted here.
        /// </summary>
        public PackageInstaller(ApplicationInstallRequest installRequest, Action<InstallResult> callback)
        {
            this.applicationInstallRequest = installRequest;
            this.connectionString = Configuration.GetConnectionString(applicationInstallRequest.ConnectionData);
            this.callback = callback;
        }

        /// <summary>
        /// Drops references to per-run state. InstallPackage rebuilds all of these before use;
        /// agents, callback and the offline page manager are left as they are.
        /// </summary>
        public void Dispose()
        {
            this.DeployPackage = null;
            this.agentsToAgentInstallComponent = null;
            this.componentsToInstall = null;
            this.installRequests = null;
            this.applicationInstallRequest = null;
            this.currentComponentIndex = -1;
            this.connectionString = null;
        }

        /// <summary>
        /// Returns true when the server's major version is at least 11, or when the store is not a
        /// SqlConnection. Returns false when the version text is blank. Throws HandledException
        /// when the connection fails or the major part is not numeric.
        /// </summary>
        private bool CheckSqlServerVersion(SELDANOR.Data.ConnectionData connectionData)
        {
            string version;
            try
            {
                using (var connection = new System.Data.Entity.Core.EntityClient.EntityConnection(Configuration.GetConnectionString(connectionData)))
                {
                    var sqlConnection = connection.StoreConnection as System.Data.SqlClient.SqlConnection;
                    // A store other than SQL Server (MariaDB standing in) has no SQL Server version to check.
                    if (sqlConnection == null) return true;
                    sqlConnection.Open();
                    version = sqlConnection.ServerVersion;
                    sqlConnection.Close();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // The underlying error is only logged; the caller gets a generic HandledException.
                throw new HandledException("Unable to determine SQL Server version");
            }

            if (!string.IsNullOrWhiteSpace(version))
            {
                int versionNo;
                // Only the text before the first dot is parsed. For example, "11.00.2100" yields
                // 11 and passes, while "10.50.1600" yields 10 and returns false.
                if (int.TryParse(version.Split('.').First(), out versionNo))
                {
                    if (versionNo >= 11)
                        return true;
                }
                else
                {
                    Log.Error("SQL Server Version not numeric.");
                    throw new HandledException("Unable to determine SQL Server version");
                }
            }
            // Reached for a blank version or a major version below 11; InstallPackage turns this
            // false into its "at least SQL Server 2012" exception.
            return false;
        }

        /// <summary>
        /// Entry point for a run. It resets state, builds the package and work list, and sends the
        /// first component. The rest of the run continues through agent replies, so this method
        /// usually returns before the installation ends.
        /// </summary>
        public void InstallPackage(DeployPackage offlineDeployPackage = null, bool onlyDatabases = false)
        {
            if (!CheckSqlServerVersion(applicationInstallRequest.ConnectionData))
                throw new HandledException("SQL Server version invalid. Version needs to be at least SQL Server 2012.");

            Agent localAgent = null;
            // A local install uses one in-memory agent with the default id. Its AgentComponents
            // are filled in the component loop below, so SendInstallComponentCommand can match
            // every component to it.
            if (applicationInstallRequest.InstallLocal)
            {
                localAgent = new Agent { Id = Constants.DefaultAgentId, IP = "localhost" };
                this.agents = new List<Agent>();
                this.agents.Add(localAgent);
            }
            else
                this.agents = new AgentsRepository(connectionString).GetAgents(includeComponents: true);

            // Per-run state is reset here, so a second call on the same instance starts with empty
            // request lists and zero counters.
            this.agentsToAgentInstallComponent = new Dictionary<Guid, Agent>();
            this.currentComponentIndex = -1;
            this.installRequests = new List<InstallRequest>();
            this.noAgentsWaitingResponseFrom = 0;
            this.noComponentsToStart = 0;
            this.onlyDatabases = onlyDatabases;

            var repo = new InstallationsRepository(connectionString);
            // An offline run uses the package passed by the caller, which is typically read by
            // GetOfflineDeployPackage; an online run asks the deploy service for it.
            if (applicationInstallRequest.IsOffline)
                DeployPackage = offlineDeployPackage;
            else
                DeployPackage = new DeployServiceConsumer().GetComponentsToUpdate(applicationInstallRequest);

            // A missing package or component list is an exception. An empty component list only
            // logs and returns below, without calling FinishInstallation or the callback.
            if (DeployPackage == null || DeployPackage.Components == null)
                throw new HandledException("Unable to get deploy package.");

            InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, "Getting components to update...", InstallLogTypes.Info, applicationInstallRequest.ComponentId.ToString());

            if (DeployPackage == null || DeployPackage.Components == null || DeployPackage.Components.Count == 0)
            {
                InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, "Did not find any components to update.", InstallLogTypes.Info, applicationInstallRequest.ComponentId.ToString());
                return;
            }

            var envStage = new EnvironmentsRepository(connectionString).GetEnvironmentStage(applicationInstallRequest.EnvironmentId);

            // Falls back to the stage name when the stage has no branch. The value is stamped on
            // every version near the end of this method.
            var appBranch = string.IsNullOrWhiteSpace(envStage.Branch) ? envStage.Name : envStage.Branch;

            if (onlyDatabases)
            {
                // Non-database components are removed before counting, so the logged count and
                // every later step see only databases.
                DeployPackage.Components.RemoveAll(el => el.Type != ComponentTypes.Database);
                InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, "Updating only databases.", InstallLogTypes.Info, applicationInstallRequest.ComponentId.ToString());
            }

            InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, $"Found {DeployPackage.Components.Count}.", InstallLogTypes.Info, applicationInstallRequest.ComponentId.ToString());

            // InstallationId.Value is read here and in several later calls, so the request must
            // carry an InstallationId whenever logging is not skipped.
            if (!applicationInstallRequest.SkipLogging)
                repo.StartInstallation(applicationInstallRequest.InstallationId.Value, DeployPackage.Stage, DeployPackage.Branch);

            var activeComponentsIds = new ComponentsRepository(connectionString).GetActiveComponentIds();

            // Components that are not active in the repository are dropped, and the rest are
            // ordered by their Order value.
            this.DeployPackage.Components = DeployPackage.Components.Where(el => activeComponentsIds.Contains(el.Id)).OrderBy(el => el.Order).ToList();

            if (!applicationInstallRequest.IsOffline)
            {
                // Package download
                try
                {
                    InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, "Downloading package...",
                        InstallLogTypes.Info,
                        applicationInstallRequest.ComponentId.ToString());

                    // A download failure ends the run through FinishInstallation(false, message),
                    // so the callback receives the download error text.
                    PackageDownloader.Instance.DownloadPackage(applicationInstallRequest, DeployPackage);

                    InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, "Successfully downloaded package.",
                      InstallLogTypes.Info,
                      applicationInstallRequest.ComponentId.ToString());
                }
                catch (Exception ex)
                {
                    Log.Error(ex);

                    InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, $"Failed downloading package! Error: {ex.Message}", InstallLogTypes.Error, applicationInstallRequest.ComponentId.ToString());
                    FinishInstallation(false, ex.Message);

                    return;
                }
            }

            //set component versions for each agent to null
            new ComponentsRepository(connectionString).NullAgentComponentVersions(DeployPackage.Components.Select(el => el.Id).ToList());

            // With an explicit selection, only selected components present in the package are
            // kept. The request-level DatabasesToRun wins over the per-item list. Any component
            // left with a null DatabasesToRun is dropped, non-database ones included. If nothing
            // survives, the full package list stays.
            if (applicationInstallRequest.ComponentsToInstall != null && applicationInstallRequest.ComponentsToInstall.Any())
            {
                var newComponents = new List<Component>();
                foreach (var item in applicationInstallRequest.ComponentsToInstall)
                {
                    var component = DeployPackage.Components.FirstOrDefault(el => el.Id == item.Id);
                    if (component != null)
                    {
                        component.DatabasesToRun = applicationInstallRequest.DatabasesToRun ?? item.DatabasesToRun;
                        if (component.DatabasesToRun != null)
                            newComponents.Add(component);
                    }
                }

                if (newComponents != null && newComponents.Count > 0)
                    DeployPackage.Components = newComponents;
            }
            else
            {
                // Without a selection, every database component in the package becomes the
                // selection, and the database update is set up against this installation.
                applicationInstallRequest.ComponentsToInstall = DeployPackage.Components.Where(el => el.Type == ComponentTypes.Database).ToList();
                DeployEngine.Instance.SetupDatabaseUpdate(applicationInstallRequest, applicationInstallRequest.InstallationId.Value, repo);
            }

            // The offline page, when used, is put up before any component is sent.
            // FinishInstallation removes it.
            this.offlinePageManager = new OfflinePageManager(connectionString, DeployPackage.FTPConnection, applicationInstallRequest);
            if (this.offlinePageManager.ShouldUseOfflinePage)
            {
                InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, "Setting offline page", InstallLogTypes.Info, applicationInstallRequest.ComponentId.ToString());

                this.offlinePageManager.SendPreDeployCommand(DeployPackage.Components);
            }

            componentsToInstall = new List<InstalledComponent>();
            foreach (var item in DeployPackage.Components)
            {
                // Components without versions produce no work items.
                if (item.Versions == null || item.Versions.Count == 0)
                    continue;

                // A database component with no target databases is skipped, whatever the selection
                // step left in DatabasesToRun.
                if (item.Type == ComponentTypes.Database && item.DatabasesToRun == null)
                    continue;

                List<ComponentVersion> versions = null;
                if (item.Type != ComponentTypes.Database)
                {
                    // Non-database components install only their last version, so each contributes
                    // one work item.
                    item.Versions = new List<ComponentVersion> { item.Versions.Last() };
                    versions = item.Versions;
                }
                else
                {
                    // For database components, the upgrade path starts at the oldest version found
                    // among its databases. If that cannot be read, the component is skipped with a
                    // warning.
                    item.CurrentVersion = DatabaseManager.Instance.GetOldestDatabaseVersion(item.Id, applicationInstallRequest.ConnectionData);
                    if (string.IsNullOrWhiteSpace(item.CurrentVersion))
                    {
                        InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, $"Cannot get oldest version of {item.Name}...", InstallLogTypes.Warning);
                        continue;
                    }

                    string newestVersion = null;
                    var latestInstalledApplicationVersionId = applicationInstallRequest.ApplicationVersionId;
                    // The newest version for the request's application version must be fetched
                    // first, because the second call needs it to get the version range to
                    // download.
                    UsingServiceClient.Do<DeployClient>(new DeployClient(), client =>
                    {
                        newestVersion = client.GetNewestComponentVersion(item.Id, latestInstalledApplicationVersionId);
                    });

                    UsingServiceClient.Do<DeployClient>(new DeployClient(), client =>
                    {
                        versions = client.GetComponentVersionsToDownload(item.Id, item.CurrentVersion, newestVersion, applicationInstallRequest.ApplicationVersion.StageId);
                    });
                    item.Versions = versions;
                }

                // An empty version list, from either branch above, skips the component with a
                // warning.
                if (!item.Versions.Any())
                {
                    InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, $"Component {item.Name} does not have any versions to install. Skipping.",
                        InstallLogTypes.Warning);
                    continue;
                }
                foreach (var version in versions)
                {
                    var installedComponent = new InstalledComponent
                    {
                        ConfigurationFiles = item.ConfigurationFiles != null ? item.ConfigurationFiles.Select(el => new ConfigurationFile { Name = el.Name, RelativePath = el.RelativePath }).ToList() : null,
                        Version = version.Version,
                        Name = item.Name,
                        Settings = item.Settings,
                        PlatformApplications = item.PlatformApplications,
                        ComponentId = item.Id,
                        DeployName = item.DeployName,
                        DeployRelativePath = item.DeployRelativePath,
                        Type = (int)item.Type,
                        Order = item.Order,
                        IsBlocking = item.IsBlocking
                    };

                    // Settings stored in the repository override package settings with the same
                    // key and add new ones.
                    var settings = new ComponentsRepository(connectionString).GetComponentSettings(installedComponent.ComponentId);
                    if (settings != null)
                    {
                        foreach (var setting in settings)
                        {
                            if (installedComponent.Settings == null)
                                installedComponent.Settings = new Dictionary<string, string>();

                            if (installedComponent.Settings.ContainsKey(setting.Key))
                                installedComponent.Settings[setting.Key] = setting.Value;
                            else
                                installedComponent.Settings.Add(setting.Key, setting.Value);
                        }
                    }

                    // Under the new database deploy, only the first version of a database
                    // component is queued; the full version list is taken from the package when it
                    // is sent. Otherwise every version becomes its own work item.
                    if (installedComponent.Type == (int)ComponentTypes.Database &&
                        !Configuration.UseOldDatabaseDeploy &&
                        !componentsToInstall.Any(el => el.ComponentId == installedComponent.ComponentId))
                        componentsToInstall.Add(installedComponent);

                    else if (installedComponent.Type != (int)ComponentTypes.Database || Configuration.UseOldDatabaseDeploy)
                        componentsToInstall.Add(installedComponent);
                }

                //if you are installing local (database update modal)
                if (applicationInstallRequest.InstallLocal)
                {
                    // Each component that reached this point gets an active link to the local
                    // agent, so a local run never reports "no agent configured".
                    if (localAgent.AgentComponents == null)
                        localAgent.AgentComponents = new List<AgentComponent>();

                    localAgent.AgentComponents.Add(new AgentComponent
                    {
                        Agent = localAgent,
                        Id = Guid.NewGuid(),
                        AgentId = localAgent.Id,
                        ComponentId = item.Id,
                        IsActive = true
                    });
                }
            }

            InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, "Sorting components by order", InstallLogTypes.Info, applicationInstallRequest.ComponentId.ToString());
            // Order is higher Type values first, then blocking components before non-blocking
            // ones, then ascending Order.
            componentsToInstall = componentsToInstall.OrderByDescending(el => el.Type).ThenByDescending(el => el.IsBlocking).ThenBy(el => el.Order).ToList();

            // The repository receives the package's component list, not the filtered work list.
            if (!this.applicationInstallRequest.SkipLogging && componentsToInstall.Count > 0)
                repo.SetInstallationComponents(applicationInstallRequest.InstallationId.Value, DeployPackage.Components);

            foreach (var component in DeployPackage.Components)
            {
                foreach (var version in component.Versions ?? new List<ComponentVersion>())
                {
                    // This branch is what SendInstallComponentCommand copies into each request's
                    // versions, so it must be set before the first send below.
                    version.Branch = appBranch;
                }
            }

            InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, $"Sending next component to install...", InstallLogTypes.Info,
                            applicationInstallRequest.ComponentId.ToString());

            // Starts the send chain. Later components are sent from
            // FinishAgentComponentInstallation when replies arrive.
            if (componentsToInstall.Count > 0)
                SendNextComponentToInstall();

            if (componentsToInstall != null)
            {
                // Covers an empty work list. The run finishes here, and success depends only on
                // whether error logs were recorded.
                if ((componentsToInstall.Count == 0) || (currentComponentIndex >= componentsToInstall.Count))
                {
                    InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, $"No install requests. Finished installing.", InstallLogTypes.Warning,
                        applicationInstallRequest.ComponentId.ToString());

                    if (!this.applicationInstallRequest.SkipLogging)
                    {
                        if (Configuration.Data.Sync)
                        {
                            // With synchronisation enabled, the installation is closed in the
                            // repository and log synchronisation is started before
                            // FinishInstallation runs.
                            new InstallationsRepository(this.connectionString).FinishInstallation(applicationInstallRequest);
                            InstallationLogsSynchronizer.Instance.Initialize(applicationInstallRequest.ConnectionData, applicationInstallRequest.EnvironmentId);
                        }
                    }

                    var hasLogsWithError = InstallLogger.Instance.AreLogsWithError(applicationInstallRequest);

                    FinishInstallation(!hasLogsWithError);
                }
            }
        }

        /// <summary>
        /// Finds and parses a .dpackage file. Without a folder, the file is named after
        /// ApplicationVersionId in the download path, so that value must be present; with a folder,
        /// the first .dpackage file found is used. A missing file throws, while read or parse
        /// errors are logged as warnings and give null.
        /// </summary>
        public static DeployPackage GetOfflineDeployPackage(ApplicationInstallRequest installRequest, string packageFolderPath = null)
        {
            string deployPackageFile = null;

            if (string.IsNullOrWhiteSpace(packageFolderPath))
                deployPackageFile = Path.Combine(Configuration.DownloadPath, installRequest.ApplicationVersionId.Value.ToString() + ".dpackage");
            else
                deployPackageFile = Directory.EnumerateFiles(packageFolderPath, "*.dpackage").FirstOrDefault();

            if (string.IsNullOrWhiteSpace(deployPackageFile) || !File.Exists(deployPackageFile))
                throw new HandledException("Deploy package file does not exist.");

            try
            {
                var fileContent = File.ReadAllText(deployPackageFile);
                // This exception is caught by the catch below, so an empty file also ends in a
                // logged warning and a null result.
                if (string.IsNullOrWhiteSpace(fileContent))
                    throw new HandledException("Deploy package file is empty.");

                return JsonConvert.DeserializeObject<DeployPackage>(fileContent);
            }
            catch (Exception ex)
            {
                InstallLogger.Instance.AddInstallationLog(installRequest, ex.GetAllMessages(), InstallLogTypes.Warning, installRequest.ComponentId.ToString());
            }

            return null;
        }

        /// <summary>
        /// Moves the chain forward. A critical error or the end of the list leads to
        /// StartComponents, with FinishInstallation as its callback. Otherwise it sends the next
        /// item, and skips straight on when that send reports nothing to wait for. For example,
        /// with three items and the index at 0, it advances to 1 and sends item 1.
        /// </summary>
        private void SendNextComponentToInstall()
        {
            if (applicationInstallRequest.HasCriticalError)
            {
                // The finish callback only runs here when no start command goes out; otherwise
                // SetComponentAsStarted finishes the run.
                StartComponents(() => FinishInstallation(false));
                return;
            }

            if ((currentComponentIndex + 1) >= componentsToInstall.Count)
            {
                StartComponents(() => FinishInstallation(true));
                return;
            }

            currentComponentIndex++;
            // A false result means no reply is coming for this item, so the method recurses at
            // once instead of waiting.
            if (!SendInstallComponentCommand(componentsToInstall[currentComponentIndex]))
                SendNextComponentToInstall();
        }

        /// <summary>
        /// Sends one work item to every agent assigned to it. Returns false when no agent is
        /// assigned, or when nothing was sent and the last outcome processed was "nothing to
        /// update". Otherwise it returns true. For example, with two agents where the first is up
        /// to date and the second gets a request, the result is true.
        /// </summary>
        private bool SendInstallComponentCommand(InstalledComponent component)
        {
            // Agents qualify only through an active AgentComponent for this component. They are
            // handled in ascending IP order.
            var assignedAgents = agents.Where(el => el.AgentComponents.Any(ac => ac.ComponentId == component.ComponentId && ac.IsActive)).Distinct().OrderBy(el => el.IP).ToList();
            if (assignedAgents.Count == 0)
            {
                InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, $"There is no agent configured to install component {component.Name}",
                    InstallLogTypes.Warning, applicationInstallRequest.ComponentId.ToString());
                return false;
            }

            // The package component carries the version list and DatabasesToRun used below; the
            // work item only carries one version.
            var component2 = DeployPackage.Components.FirstOrDefault(el => el.Id == component.ComponentId);
            var installationsRepository = new InstallationsRepository(connectionString);

            bool nothingToUpdate = false;
            bool requestSent = false;

            // These stage-specific settings are used only to find an ApplicationId for database
            // targeting.
            var componentSettings = new DeployServiceConsumer().GetComponentSettings(component.ComponentId, applicationInstallRequest.ApplicationVersion.StageId);

            //Send only InstallComponentCommand for components with higher version then stored in AgentComponent
            foreach (var agent in assignedAgents)
            {
                // New database deploy: the target databases come, in priority order, from explicit
                // DatabasesToRun, then the ApplicationId setting, then two fixed component ids.
                // Each database gets its own request on this agent.
                if (component2.Type == ComponentTypes.Database && !Configuration.UseOldDatabaseDeploy)
                {
                    if (component2.Versions == null || component2.Versions.Count == 0)
                        continue;

                    List<CompanyDatabase> databases = null;
                    if (component2.DatabasesToRun != null && component2.DatabasesToRun.Count > 0)
                        databases = AdminConnector.GetDatabasesByIds(component2.DatabasesToRun, applicationInstallRequest.ConnectionData);
                    else if (componentSettings.ContainsKey("ApplicationId"))
                        databases = AdminConnector.GetDatabasesByApplication(DataConverter.ToGuid(componentSettings["ApplicationId"]), applicationInstallRequest.ConnectionData);
                    else if (component2.Id == Constants.PmDbComponentId)
                        databases = AdminConnector.GetDatabasesByApplication(Constants.PeopleApplicationId, applicationInstallRequest.ConnectionData);
                    else if (component2.Id == Constants.TmDbComponentId)
                        databases = AdminConnector.GetDatabasesByApplication(Constants.TmApplicationId, applicationInstallRequest.ConnectionData);

                    if (databases != null && databases.Count > 0)
                    {
                        foreach (var databaseConnection in databases)
                        {
                            List<ComponentVersion> versionsToInstall = null;
                            // Skips versions until the one equal to the database's current
                            // version, and keeps that version and all later ones. For example,
                            // versions 1.0, 1.1 and 1.2 with the database at 1.1 give 1.1 and 1.2.
                            // If the database's version is not in the list, the result is empty.
                            versionsToInstall = component2.Versions.SkipWhile(el => el.Version != databaseConnection.Version).ToList();

                            Log.Info("Database: " + databaseConnection.Database + ",Version: " + databaseConnection.Version);

                            var dbConnData = new ConnectionData(databaseConnection.Instance, databaseConnection.Database,
                                databaseConnection.Username, databaseConnection.Password);

                            // Links the database to its installation component item; Guid.Empty is
                            // used when there is no explicit database list or no match.
                            var db_id = component2.DatabasesToRun == null ? Guid.Empty : component2.DatabasesToRun.Where(el => el.CompanyDatabaseId == databaseConnection.Id).Select(el => el.InstallationComponentItemId).FirstOrDefault();
                            if (versionsToInstall != null && versionsToInstall.Any())
                            {
                                Log.Info("Updating " + databaseConnection.Database + " from version " + versionsToInstall.FirstOrDefault().Version + " to " + versionsToInstall.LastOrDefault().Version);
                                // Each database request raises the pending-reply count, so the
                                // next component waits for every database on every agent.
                                SendInstallComponentCommand(agent, applicationInstallRequest.InstallationId.Value, component.ComponentId, versionsToInstall, applicationInstallRequest.SkipComponentVersionCheck, (Platform.Entities.Deployment.ComponentTypes)component.Type, dbConnData, db_id);
                                InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, $"Sent install request to server {agent.Name} for component {component.Name}", InstallLogTypes.Info, databaseConnection.Database);
                                requestSent = true;
                                nothingToUpdate = false;
                            }
                            else
                            {
                                // A database already at a version with nothing after it is marked
                                // Warning at its current version, and no request is sent for it.
                                installationsRepository.UpdateComponentInstallationItem(db_id, Guid.Empty, Platform.Entities.Deployment.InstallationStatus.Warning, databaseConnection.Version);
                                InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, $"There are no versions to install on this database.", InstallLogTypes.Info, databaseConnection.Database);
                                nothingToUpdate = true;
                            }
                        }
                    }
                    else
                    {
                        nothingToUpdate = true;
                    }
                }
                else
                {
                    // Compares the package's first version with the version the agent has recorded
                    // for this component; when they are equal, no request is sent.
                    if (component2.Versions.FirstOrDefault().Version == agent.AgentComponents.FirstOrDefault(el => el.ComponentId == component.ComponentId)?.Version)
                    {
                        InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, $"The last version of {component.Name} on {agent.Name} is already installed, skipping.", InstallLogTypes.Info, component2.Id.ToString());
                        nothingToUpdate = true;
                    }
                    else
                    {
                        // Sends all package versions, which for non-database components is the
                        // single last version kept in InstallPackage.
                        SendInstallComponentCommand(agent, applicationInstallRequest.InstallationId.Value, component.ComponentId, component2.Versions, applicationInstallRequest.SkipComponentVersionCheck, (Platform.Entities.Deployment.ComponentTypes)component.Type);
                        InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, $"Sent install request to server {agent.Name} for component {component.Name}", InstallLogTypes.Info, component2.Id.ToString());
                        requestSent = true;
                        nothingToUpdate = false;
                    }
                }
            }

            return !nothingToUpdate || requestSent;
        }

        /// <summary>
        /// Builds, records and sends one install request. The agent component installation id comes
        /// from the request when it is set. Otherwise the repository creates it when logging is on,
        /// or a new Guid is used when logging is skipped. A repository failure throws before the
        /// try block, so it reaches the caller.
        /// </summary>
        private void SendInstallComponentCommand(Agent agent, Guid installationId, Guid componentId,
            List<ComponentVersion> versionsToInstall, bool skipVersionTest, ComponentTypes componentType
            , ConnectionData databaseToRunConnectionData = null, Guid? installationComponentItemId = null)
        {
            var agentComponentInstallationId = applicationInstallRequest.AgentComponentInstallationId;
            if (!applicationInstallRequest.SkipLogging)
            {
                if (applicationInstallRequest.AgentComponentInstallationId == default(Guid))
                {
                    agentComponentInstallationId = new InstallationsRepository(this.connectionString).StartAgentComponentInstallation(installationId, agent.Id, componentId, versionsToInstall.Select(el => el.Version).FirstOrDefault());

                    if (agentComponentInstallationId == Guid.Empty)
                        throw new HandledException("Unable to start component installation {0} for agent {1}.", componentId, agent.Id);
                }
            }
            else if (applicationInstallRequest.AgentComponentInstallationId == default(Guid))
                agentComponentInstallationId = Guid.NewGuid();

            try
            {
                // Used only when the request has no ConnectionData of its own.
                var adminConnectionString = GetAdminDatabaseConnectionString();
                var installRequest = new InstallRequest
                {
                    AgentId = agent.Id,
                    AgentComponentInstallationId = agentComponentInstallationId,
                    ComponentId = componentId,
                    ConnectionData = applicationInstallRequest.ConnectionData ?? new ConnectionData(adminConnectionString),
                    SkipVersionTest = skipVersionTest,
                    UseDacPac = DeployPackage.UseDacPac,
                    SkipLogging = applicationInstallRequest.SkipLogging,
                    Settings = applicationInstallRequest.ComponentsSettings != null && applicationInstallRequest.ComponentsSettings.ContainsKey(componentId) ? applicationInstallRequest.ComponentsSettings[componentId] : null,
                    EnvironmentId = applicationInstallRequest.EnvironmentId,
                    DatabaseToRunConnectionData = databaseToRunConnectionData,
                    InstallationComponentItemId = installationComponentItemId == null ? Guid.Empty : (Guid)installationComponentItemId,
                    VersionsToInstall = versionsToInstall != null ? versionsToInstall.Select(e => new ComponentVersion
                    {
                        PackageHash = e.PackageHash,
                        Version = e.Version,
                        Branch = e.Branch
                    }).ToList() : null,
                    InstallationId = installationId
                };

                // The request, the agent mapping and the counter are all registered before the
                // remote call. A reply that arrives during or after the call can then be matched,
                // and a failed call can be reported through the normal finish path.
                if (installRequests == null)
                    installRequests = new List<InstallRequest>();

                installRequests.Add(installRequest);
                if (!agentsToAgentInstallComponent.ContainsKey(agentComponentInstallationId))
                    agentsToAgentInstallComponent.Add(agentComponentInstallationId, agent);

                noAgentsWaitingResponseFrom++;

                // If the agent call throws, the catch reports the request as failed. That
                // decrements the counter and may advance the chain as if the agent had replied.
                UsingServiceClient.Do<DeploySlaveServiceClient>(AgentCommunicator.BuildAgentServiceConsumer(agent.IP),
                client =>
                {
                    client.InstallComponent(installRequest);
                });
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // Guards against reporting a failure when no reply is pending; the version
                // reported is the first in the list.
                if (noAgentsWaitingResponseFrom > 0)
                    FinishAgentComponentInstallation(agentComponentInstallationId, versionsToInstall.FirstOrDefault().Version, false, ex.Message);
            }
        }

        /// <summary>
        /// Without request ConnectionData, the admin connection string is generated from the
        /// "AdminEntities" EF connection string; otherwise it is built from the request's data.
        /// </summary>
        private string GetAdminDatabaseConnectionString()
        {
            string adminConnectionString = null;
            if (applicationInstallRequest.ConnectionData == null)
                adminConnectionString = global::SELDANOR.Data.ConnectionStringsHelper.GenerateFromEFConnectionString("AdminEntities");
            else
                adminConnectionString = applicationInstallRequest.ConnectionData.GenerateConnectionString();

            return adminConnectionString;
        }

        /// <summary>
        /// Called once per install request when the agent reports back, and by the send catch on
        /// failure. It finds the request, component and agent, and records the result. A failure
        /// raises HasCriticalError for blocking components and HasNonCriticalError for others. Any
        /// exception here ends the run as failed after starting components.
        /// </summary>
        public void FinishAgentComponentInstallation(Guid componentInstallationId, string version, bool success, string errorMessage = null)
        {
            try
            {
                var repository = new InstallationsRepository(this.connectionString);

                var currentInstallRequest = installRequests.FirstOrDefault(el => el.AgentComponentInstallationId == componentInstallationId);
                if (currentInstallRequest == null)
                    throw new HandledException("Unable to identify agent component install request with id " + componentInstallationId);

                var component = DeployPackage.Components.FirstOrDefault(el => el.Id == currentInstallRequest.ComponentId);
                var agent = agentsToAgentInstallComponent[currentInstallRequest.AgentComponentInstallationId];

                if (!applicationInstallRequest.SkipLogging)
                    repository.FinishAgentComponentInstallation(componentInstallationId, success);

                if (!success)
                {
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        InstallLogger.Instance.AddInstallationLog(this.applicationInstallRequest, errorMessage, InstallLogTypes.Error, component.Name.ToString());
                        DatabaseValidationHub.Instance.SendMessage(errorMessage, LogEntryTypes.Error);
                    }

                    var log = $"Component {component.Name} version {version} did not install on server {agent.Name}";
                    InstallLogger.Instance.AddInstallationLog(this.applicationInstallRequest, log, InstallLogTypes.Error, component.Name.ToString());

                    DatabaseValidationHub.Instance.SendMessage(log, LogEntryTypes.Error);

                    // HasCriticalError makes SendNextComponentToInstall stop sending and finish
                    // the run as failed.
                    if (component.IsBlocking)
                        applicationInstallRequest.HasCriticalError = true;
                    else
                        applicationInstallRequest.HasNonCriticalError = true;
                }
                else
                {
                    var log = $"Component {component.Name} version {version} installed on server {agent.Name}";
                    InstallLogger.Instance.AddInstallationLog(this.applicationInstallRequest, log, InstallLogTypes.Success, component.Name.ToString());

                    DatabaseValidationHub.Instance.SendMessage(log, LogEntryTypes.Info);
                }

                // Database items also get their own status row with the reported version.
                if (component.Type == ComponentTypes.Database)
                    repository.UpdateComponentInstallationItem(currentInstallRequest.InstallationComponentItemId, currentInstallRequest.AgentComponentInstallationId, success ? InstallationStatus.Success : InstallationStatus.Error, version);

                noAgentsWaitingResponseFrom--;
                // The next component is sent only after every request for the current one, across
                // all agents and databases, has been answered.
                if (noAgentsWaitingResponseFrom <= 0)
                    SendNextComponentToInstall();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                StartComponents(() => FinishInstallation(false, ex.Message));
            }
        }

        /// <summary>
        /// Sends a start command for each recorded non-database request, including one per agent
        /// for the same component, and counts the calls that succeeded. The callback runs only when
        /// none succeeded; otherwise SetComponentAsStarted finishes the run.
        /// </summary>
        private void StartComponents(Action callback = null)
        {
            var notNullCount = 0;
            foreach (var installRequest in installRequests)
            {
                var component = DeployPackage.Components.FirstOrDefault(el => el.Id == installRequest.ComponentId);
                var agent = agentsToAgentInstallComponent[installRequest.AgentComponentInstallationId];

                if (component.Type != ComponentTypes.Database)
                {
                    InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, $"Sent start command to server {agent.Name} for component {component.Name}.", InstallLogTypes.Info, component.Name.ToString());
                    
                    if (StartComponent(installRequest))
                        notNullCount++;
                }
            }

            if (notNullCount == 0)
            {
                InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, "No start requests sent...", InstallLogTypes.Info, applicationInstallRequest.ComponentId.ToString());
                if (callback != null)
                    callback();
            }
            else
            {
                // The number logged is the running noComponentsToStart counter kept by
                // StartComponent and SetComponentAsStarted.
                InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, $"{noComponentsToStart} start requests sent.", InstallLogTypes.Info, applicationInstallRequest.ComponentId.ToString());
            }
        }

        /// <summary>
        /// Called per start reply. When the counter reaches exactly zero, the run finishes, with
        /// success decided by whether any error logs exist.
        /// </summary>
        public void SetComponentAsStarted(Guid agentInstallationComponentId, bool succes)
        {
            noComponentsToStart--;
            InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, "Remaining components to start: " + noComponentsToStart, InstallLogTypes.Info, applicationInstallRequest.ComponentId.ToString());
            if (noComponentsToStart == 0)
            {
                var hasLogsWithError = InstallLogger.Instance.AreLogsWithError(applicationInstallRequest);

                FinishInstallation(!hasLogsWithError);
            }
        }

        /// <summary>
        /// Final step of every path. It removes the offline page and marks failure as critical. It
        /// records the installation, passing true when the work list exists and holds only database
        /// items, so an empty list also passes true. It then synchronises logs, writes the summary,
        /// sends the email, flushes the hub and invokes the callback.
        /// </summary>
        public void FinishInstallation(bool success, string errorMessage = null)
        {
            if (this.offlinePageManager != null && this.offlinePageManager.ShouldUseOfflinePage)
            {
                InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, "Deleting offline page", InstallLogTypes.Info, applicationInstallRequest.ComponentId.ToString());

                this.offlinePageManager.SendPostDeployCommand();
            }

            if (!success)
                applicationInstallRequest.HasCriticalError = true;

            var repository = new InstallationsRepository(this.connectionString);
            repository.FinishInstallation(applicationInstallRequest, componentsToInstall != null && !componentsToInstall.Any(el => el.Type != (int)ComponentTypes.Database));

            //To synchronize always to get any wrong data
            if (Configuration.Data.Sync && !this.applicationInstallRequest.IsOffline)
            {
                InstallationLogsSynchronizer.Instance.Initialize(applicationInstallRequest.ConnectionData, applicationInstallRequest.EnvironmentId);
            }

            // The summary log and email status use both error flags, so a run can pass success
            // true and still be reported with errors.
            bool hasError = (applicationInstallRequest.HasCriticalError || applicationInstallRequest.HasNonCriticalError);

            if (success && !hasError)
            {
                var log = "Finished installing application.";
                InstallLogger.Instance.AddInstallationLog(this.applicationInstallRequest, log, InstallLogTypes.Success);

                if (onlyDatabases)
                {
                    ComponentInstallationItemHub.Instance.SendSimpleMessage("Finished updating databases!", 2);
                }
            }
            else
            {
                var log = "Application installing finished with errors.";
                InstallLogger.Instance.AddInstallationLog(this.applicationInstallRequest, log,
                    applicationInstallRequest.HasCriticalError ? InstallLogTypes.Error : InstallLogTypes.Warning);

                if (onlyDatabases)
                {
                    ComponentInstallationItemHub.Instance.SendSimpleMessage("Finished updating databases with errors!", 3);
                }
            }

            // A failure to send the email is only logged and does not stop the callback.
            if (Configuration.IsEmailEnabled)
            {
                try
                {
                    InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, "Sending email with results.", InstallLogTypes.Info, "Email");
                    SendEmail(success && !hasError);
                    InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, "Email sent.", InstallLogTypes.Success, "Email");
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, "Failed sending emails...", InstallLogTypes.Error, "Email");
                }
            }
            if (applicationInstallRequest.InstallationId.HasValue)
                if (applicationInstallRequest.InstallationId.HasValue)
                    ComponentInstallationItemHub.Instance.Flush((Guid)applicationInstallRequest.InstallationId);

            // Cleared so that a later run on this instance does not send database-only hub
            // messages unless it asks for them.
            onlyDatabases = false;

            if (callback != null)
            {
                // Exception is null whenever success is true, even if non-critical errors were
                // flagged. On failure it uses the given message or a generic text.
                callback(new InstallResult()
                {
                    Exception = success ? null : string.IsNullOrWhiteSpace(errorMessage) ? "An error occured during installation..." : errorMessage
                });
            }
        }

        /// <summary>
        /// Writes every installation log to an Excel report in the reports folder and emails it
        /// with an HTML body. The file name uses the environment name and the first log's time in
        /// yyyyMMdd_HHmmss. Any exception propagates to FinishInstallation's handler.
        /// </summary>
        private void SendEmail(bool success)
        {
            var repo = new InstallationsRepository(this.connectionString);
            var logs = repo.GetAllInstallationLogs(applicationInstallRequest.InstallationId);

            var environmentsRepo = new EnvironmentsRepository(this.connectionString);
            var environmentName = environmentsRepo.GetEnvironmentName(applicationInstallRequest.EnvironmentId);
            var instanceName = environmentsRepo.GetSQLInstance(applicationInstallRequest.EnvironmentId).Name;

            var fileName = "InstallationReport_" + environmentName + "_";
            // The first and last logs are taken as the run's start and end, which also give the
            // duration. An empty log list throws here.
            var first = logs.First().Date.Value;
            var last = logs.Last().Date.Value;

            var suffix = first.ToString("yyyyMMdd_HHmmss");

            fileName = Path.Combine(Configuration.ReportsFolder, fileName + suffix + ".xlsx");

            ExcelTemplateSheet mainSheet = new ExcelTemplateSheet();
            mainSheet.SheetName = "Installation logs";
            mainSheet.Header = new ExcelCell[]{
                 new ExcelCell { Value = "Date" },
                 new ExcelCell { Value = "Message" },
                 new ExcelCell { Value = "Type" }
            };

            // Each log becomes a row of date, message and type text, and the style index is picked
            // from the log type.
            mainSheet.Rows = logs.Select(el => new ExcelCell[]{
                 new ExcelCell { Value = el.Date.Value.ToString("dd/MM/yyyy HH:mm") },
                 new ExcelCell { Value = el.Message },
                 new ExcelCell { Value = LogTypeToString((InstallLogTypes)el.Type), StyleIndex = el.Type == (int)InstallLogTypes.Error? 7: el.Type == (int)InstallLogTypes.Success ? 8 :0 }
            }).ToList();

            ExcelGenerator generator = new ExcelGenerator();
            generator.Generate(new ExcelTemplateSheet[] { mainSheet }, fileName);


            // Send email
            var contacts = string.Empty;
            UsingServiceClient.Do<DeployWebServiceClient>(new DeployWebServiceClient(), client =>
            {
                contacts = client.GetClientContacts(applicationInstallRequest.ClientId, Constants.InstallNotificationContactTypeId);
            });

            // The configured addresses always receive the email. Client contacts of the install
            // notification type are appended after a comma when present.
            var to = Configuration.EmailAddresses;
            if (!string.IsNullOrWhiteSpace(contacts))
                to = string.Join(",", to, contacts);

            var config = new SmtpConfiguration();
            config.From = Configuration.EmailFrom;
            config.Host = Configuration.EmailHost;
            config.IsEnabled = true;
            config.Password = Configuration.EmailPassword;
            config.Port = Configuration.EmailPort;
            config.Subject = Configuration.EmailSubject + " on environment " + environmentName + " (" + (success ? "Success" : "Fail") + ")";
            config.To = to;
            config.Username = Configuration.EmailUserName;
            config.UseSsl = Configuration.EmailUseSSL;
            EmailSender sender = new EmailSender(config);

            // The template is read from the Content folder next to the entry assembly. Its
            // Handlebars placeholders are filled from the anonymous object below.
            var template = File.ReadAllText(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Content/InstallationEmailTemplate.html"));

            var emailTemplate = Handlebars.Compile(template);
            var body = emailTemplate(new
            {
                ClientName = Configuration.Data.ClientName,
                Environment = environmentName,
                SqlInstance = instanceName,
                Start = first.ToString(),
                End = last.ToString(),
                Duration = last.Subtract(first).ToString(),
                InstalledBy = "Administrator",
                Status = success ? "Success" : "Installation failed",
                Machine = System.Environment.MachineName + " (" + Networking.GetLocalIPAddress() + ")"
            });

            var attachments = new List<string>();
            // The report is attached only if the generator actually wrote the file.
            if (File.Exists(fileName))
                attachments.Add(fileName);

            sender.Send(body, true, attachments);
        }

        /// <summary>
        /// Any type not listed maps to "None".
        /// </summary>
        private string LogTypeToString(InstallLogTypes type)
        {
            switch (type)
            {
                case InstallLogTypes.Info: return "Info";
                case InstallLogTypes.Success: return "Success";
                case InstallLogTypes.Error: return "Error";
                case InstallLogTypes.Warning: return "Warning";
                default: return "None";
            }
        }

        /// <summary>
        /// Sends one start command to the agent that installed the request and returns whether the
        /// call succeeded. The pending-start counter is raised before the call, and errors are
        /// logged rather than thrown.
        /// </summary>
        private bool StartComponent(InstallRequest installRequest)
        {
            try
            {
                var agent = agentsToAgentInstallComponent[installRequest.AgentComponentInstallationId];

                var adminConnectionString = GetAdminDatabaseConnectionString();

                //add to noComponentsToStart
                noComponentsToStart++;

                UsingServiceClient.Do<DeploySlaveServiceClient>(AgentCommunicator.BuildAgentServiceConsumer(agent.IP),
                client =>
                {
                    client.StartComponent(new StartComponentRequest
                    {
                        AgentId = agent.Id,
                        AgentComponentInstallationId = installRequest.AgentComponentInstallationId,
                        ComponentId = installRequest.ComponentId,
                        ConnectionData = new ConnectionData(adminConnectionString),
                        SkipLogging = installRequest.SkipLogging
                    });
                });

                return true;
            }
            catch (Exception ex)
            {
                SELDANOR.Logger.Log.Error(ex);
                InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, ex.Message, InstallLogTypes.Error);
            }

            return false;
        }
    }
}
