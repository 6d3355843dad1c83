/*
 * Runs a single background engine that queues application install requests and works through them
 * one at a time. A polling loop started by Start dequeues the next request into
 * currentInstallRequest and hands it to a PackageInstaller, and the installer's completion
 * callback records the result, clears currentInstallRequest and disposes the installer so the next
 * request can start. The queue methods resolve the environment's stage and version, check for
 * conflicting work while holding a lock on the queue, record the installation and enqueue it.
 * Configuration reapplies and TM database updates skip the queue and set the shared
 * current-request fields themselves. Agents report progress back through the Finish and
 * SetComponent methods, which reach whichever installer or reapply is current.
 */
namespace SELDANOR.Deploy.Soldavik
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using SELDANOR.Common;
    using SELDANOR.Common.Extensions;
    using SELDANOR.Data;
    using SELDANOR.Deploy.Soldavik.DeploySlaveServiceReference;
    using SELDANOR.Deploy.Soldavik.DL;
    using SELDANOR.FTP;
    using SELDANOR.Logger;
    using SELDANOR.Platform.Entities.Constants;
    using SELDANOR.Platform.Entities.Deployment;
    using SELDANOR.Platform.Entities.Deployment.Requests;
    using SELDANOR.Security;
    using SELDANOR.Web;
    using Component = SELDANOR.Platform.Entities.Deployment.Component;
    #endregion

    /// <summary>
    /// Holds all install state in memory for the lifetime of the process, so the queue, results and
    /// progress counters are lost on restart. Only the database records written through the
    /// repositories outlive the process.
    /// </summary>
    public class DeployEngine : SELDANOR.Common.Application
    {
        /// <summary>
        /// Built on the first read of Instance. The constructor is private, so Instance is the only
        /// way to get an engine.
        /// </summary>
        private static DeployEngine instance;

        public static DeployEngine Instance { get { return instance ?? (instance = new DeployEngine()); } }
        /// <summary>
        /// Pending requests in FIFO order. This object is also the lock that every conflict check
        /// and the dequeue in HandleNextInstallRequest take, which makes a check followed by an
        /// enqueue one atomic step against the other queue methods.
        /// </summary>
        private Queue<InstallRequest> installRequests = new Queue<InstallRequest>();
        /// <summary>
        /// Final outcome per installation id, written once when an install finishes or fails
        /// synchronously and read by GetApplicationInstallResult. Dictionary.Add throws
        /// ArgumentException if the same id is added twice.
        /// </summary>
        private Dictionary<Guid, InstallResult> results = new Dictionary<Guid, InstallResult>();
        /// <summary>
        /// Maps "environmentId_databaseName" to the installation id of a running TM database
        /// update. An entry blocks a second update of the same database on the same environment
        /// until the update's callback or its catch block removes it.
        /// </summary>
        private Dictionary<string, Guid> TMUpdates = new Dictionary<string, Guid>();

        /// <summary>
        /// Condition of the polling loop in Start. Stop only clears it, so the loop ends at its
        /// next check and does not interrupt an install that is running.
        /// </summary>
        private bool isRunning;
        /// <summary>
        /// The installer of the install that is running. It is set by InstallApplication and
        /// disposed and nulled by the completion callbacks. Agent notifications are forwarded to
        /// whatever instance is here at that moment.
        /// </summary>
        private PackageInstaller packageInstaller;

        /// <summary>
        /// Non-null while an install runs. HandleNextInstallRequest dequeues nothing while it is
        /// set, and the queue methods refuse a request for the same application and environment.
        /// </summary>
        private InstallRequest currentInstallRequest;
        /// <summary>
        /// Non-null while a configuration reapply is in progress. While it is set, every queue
        /// method and ReapplyConfiguration refuse new work whatever the application.
        /// </summary>
        private ApplyConfigurationRequest currentConfigurationInstallRequest;
        /// <summary>
        /// Number of InstallConfig calls sent to agents and not yet confirmed, plus one that the
        /// reapply's loop holds while it contacts agents. ReapplyConfiguration increments it and
        /// FinishReapplyConfiguration decrements it, both through Interlocked, and reaching zero
        /// ends the reapply.
        /// </summary>
        private int nrOfRemainingComponents;

        private DeployEngine()
        {
        }

        /// <summary>
        /// Setup steps run in a fixed order: logging and folders first, then the optional
        /// config-driven install and reapply, then cleanup and URL registration, and the polling
        /// loop last. An exception from the config-driven sections reaches the outer catch, so none
        /// of the later steps run and the loop is never started.
        /// </summary>
        public void Start(Options options)
        {
            try
            {
                // Set before the loop task exists so its first check of the flag already passes.
                isRunning = true;

                // Has to come before anything logs, so every entry gets the server and application
                // properties.
                InitializeLogging();
                FileHelper.InitializeFolders();

                // -U/--uninstall webs;weba;wins;db: uninstall the components of these types from every agent.
                if (!string.IsNullOrWhiteSpace(options?.Uninstall))
                {
                    var uninstallTypes = new Dictionary<string, ComponentTypes> { { "webs", ComponentTypes.WebService }, { "weba", ComponentTypes.WebApplication }, { "wins", ComponentTypes.WindowsService }, { "db", ComponentTypes.Database } };
                    try
                    {
                        foreach (var type in options.Uninstall.Split(';').Where(el => uninstallTypes.ContainsKey(el.Trim().ToLower())))
                            new ComponentsUninstaller().UninstallComponents(uninstallTypes[type.Trim().ToLower()]);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                    }
                }

                #region Initialize install request if defined in the config

                // A config switch queues one install of the default application when the service
                // starts, so the service needs no caller to begin.
                if (Configuration.StartInstallation)
                {
                    // Both config-driven sections need the default application id, because it
                    // decides which request shape is built.
                    if (Configuration.DefaultApplicationId.GetValueOrDefault() == Guid.Empty) { throw new HandledException("Please define the default application id."); }
                    var adminConnectionString = Configuration.GetConnectionString();

                    // The environment comes from app settings first. For HRP an empty value falls
                    // back to the admin database below, while WebDeploy keeps whatever value was
                    // read here.
                    var environmentId = DataConverter.ToGuid(ConfigurationManager.AppSettings["APP:DefaultEnvironmentId"]);

                    if (Configuration.DefaultApplicationId == Ids.HRP && environmentId == Guid.Empty) {
                        // Falls back to the first environment the admin database returns. If there
                        // is none, startup stops with a message asking for the release
                        // environment.
                        environmentId = new EnvironmentsRepository(adminConnectionString).GetEnvironments().Select(el => el.Id).FirstOrDefault();
                        if (environmentId == Guid.Empty) { throw new HandledException("Please set the release environment."); }
                    }
                    // Only the HRP and WebDeploy ids produce a request. Any other default
                    // application id leaves it null, and nothing is queued.
                    ApplicationInstallRequest request = null;
                    if (Configuration.DefaultApplicationId == Ids.HRP)
                    {
                        request = new ApplicationInstallRequest(null, 0, environmentId, Configuration.DefaultApplicationId.GetValueOrDefault());
                    }
                    else if (Configuration.DefaultApplicationId == Ids.WebDeploy)
                    {
                        // WebDeploy installs on this machine from the configured connection
                        // string, with no installation record written. For the HRPAdmin component
                        // it passes the dacpac package name and the SAAS database name as
                        // component settings.
                        request = new ApplicationInstallRequest(new ConnectionData(ConfigurationManager.AppSettings["APP:DefaultConnectionString"]), 0, environmentId, Configuration.DefaultApplicationId.GetValueOrDefault())
                        {
                            SkipLogging = true,
                            InstallLocal = true,
                            ComponentsSettings = new Dictionary<Guid, Dictionary<string, string>> {
                                { Ids.HRPAdmin, new Dictionary<string, string> { {"PackageName", "HRP.Admin.dacpac"}, { "SAASDatabaseName", "HRP.Admin" } } }
                            }
                        };
                    }

                    if (request != null)
                    {
                        // The offline flag and package path come from app settings, and
                        // QueueApplicationInstall reads them when it picks the version.
                        request.IsOffline = DataConverter.ToBoolean(ConfigurationManager.AppSettings["INSTALL:IsOffline"]);
                        request.OfflineInstallPackageFilePath = DataConverter.ToString(ConfigurationManager.AppSettings["INSTALL:OfflineInstallPackageFilePath"]);

                        // Goes through the same validation and conflict checks as a request from
                        // an external caller, and may throw HandledException.
                        QueueApplicationInstall(request);
                    }
                }
                #endregion

                #region Initialize reconfiguration request if defined in the config
                // A second config switch reapplies configuration at startup. It runs after the
                // optional install was queued, so that install counts as a conflict and makes
                // ReapplyConfiguration throw.
                if (Configuration.StartApplyConfiguration)
                {
                    if (Configuration.DefaultApplicationId.GetValueOrDefault() == Guid.Empty) { throw new HandledException("Please define the default application id."); }
                    var adminConnectionString = Configuration.GetConnectionString();

                    // Only HRP looks up an environment. Other applications keep Guid.Empty as the
                    // environment id, which the conflict checks in ReapplyConfiguration then
                    // compare against.
                    var environmentId = Guid.Empty;

                    if (Configuration.DefaultApplicationId == Ids.HRP)
                    {
                        environmentId = new EnvironmentsRepository(adminConnectionString).GetEnvironments().Select(el => el.Id).FirstOrDefault();
                        if (environmentId == Guid.Empty) { throw new HandledException("Please set the release environment."); }
                    }
                    ApplyConfigurationRequest request = null;

                    request = new ApplyConfigurationRequest(new ConnectionData(ConfigurationManager.AppSettings["APP:DefaultConnectionString"]), environmentId, Configuration.DefaultApplicationId.GetValueOrDefault());

                    if (request != null)
                    {
                        // Returns once the checks pass and the work is on the thread pool. The
                        // agents are contacted asynchronously.
                        ReapplyConfiguration(request);
                    }
                }
                #endregion

                #region Clean hanged installations
                // Has its own try, so a failed cleanup is only logged and startup goes on.
                try
                {
                    if (Configuration.Data != null && Configuration.Data.ConnectionData != null && Configuration.Data.ConnectionData.CanConnect())
                    {
                        var adminConnectionString = Configuration.GetConnectionString(Configuration.Data.ConnectionData);
                        // Marks installations the repository counts as hanged, left unfinished by
                        // an earlier run, as failed.
                        new InstallationsRepository(adminConnectionString).FailHangedInstallations();
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Cannot set hanged installations to failed. Error: ", ex);
                }
                #endregion

                #region Set NetService if SolsaVo database is given in configuration
                try
                {
                    if (Configuration.Data != null && Configuration.Data.ConnectionData != null && Configuration.Data.ConnectionData.CanConnect())
                    {
                        // Uses a clone of the stored connection data with its database name
                        // changed, and registers the URL only if that database is reachable on the
                        // same server.
                        var solsaVoCd = Configuration.Data.ConnectionData.Clone();
                        solsaVoCd.Database = "SolsaVo";

                        if (solsaVoCd.CanConnect())
                        {
                            // The URL is built from this machine's address, found by host name,
                            // plus this service's REST endpoint path, so the registered entry
                            // points back at this host.
                            var ip = SELDANOR.Security.Networking.GetLocalIPAddress(useHostName: true);
                            var newNetService = $"http://{ip}/services/SELDANOR.Deploy.Soldavik.Services.DeployMasterRestService/";
                            // The SQL script is an embedded resource. Its [SERVICEURL] placeholder
                            // is replaced by plain text substitution before it runs, and an empty
                            // or missing resource is reported as a HandledException.
                            var script = AssemblyHelper.GetAssemblyResourceContent("Content/AddUrlToSolsaVo.sql");
                            if (string.IsNullOrWhiteSpace(script)) {
                                throw new HandledException("Cannot read script [Content/AddUrlToSolsaVo.sql].");
                            }

                            new SqlConnector(solsaVoCd).RunQuery(script.Replace("[SERVICEURL]", newNetService));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
                #endregion

                // The polling loop runs on its own task. Each pass starts at most one request and
                // then waits five seconds.
                Task.Factory.StartNew(() =>
                {
                    while (isRunning)
                    {
                        try
                        {
                            HandleNextInstallRequest();
                            // Joining the current thread with a timeout can never succeed, so it
                            // just blocks for the full five seconds. When HandleNextInstallRequest
                            // throws, this wait is skipped and the next pass starts at once.
                            Thread.CurrentThread.Join(new TimeSpan(0, 0, 5));
                        }
                        catch (Exception ex)
                        {
                            // Exceptions are logged and the loop keeps going, so one bad request
                            // does not stop later ones.
                            Log.Error(ex.GetAllMessages());
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.GetAllMessages());
                Log.Error(ex);
            }
        }

        public void Stop()
        {
            isRunning = false;
        }

        /// <summary>
        /// Passes the request to AdminConnector unchanged and returns its result.
        /// </summary>
        public ClientPackage GetClientPackageInfo(ApplicationInstallRequest request)
        {
            return AdminConnector.GetClientPackageInfo(request);
        }

        /// <summary>
        /// Returns the installation id the caller polls with GetApplicationInstallResult, or
        /// Guid.Empty for a null request. Validation failures and conflicts throw HandledException
        /// and leave the queue unchanged.
        /// </summary>
        public Guid QueueApplicationInstall(ApplicationInstallRequest installRequest)
        {
            if (installRequest == null) { return Guid.Empty; }

            //Get environment, identify stage
            var connectionString = Configuration.GetConnectionString(installRequest.ConnectionData);
            // The stage is read from the target environment's own database. Its Id and Branch
            // select which application version the deploy service offers.
            var stage = new EnvironmentsRepository(connectionString).GetEnvironmentStage(installRequest.EnvironmentId);

            if (stage == null) { throw new HandledException("Unable to identify stage for the environment " + installRequest.EnvironmentId.ToString()); }

            //Check latest version available for applicationid and stage
            ApplicationVersion deployVersion = null;
            // Offline installs take the version from a local package instead of the deploy
            // service. Only the first package file returned by the downloader is used.
            if (installRequest.IsOffline)
            {
                var packageFile = PackageDownloader.Instance.DownloadPackage(installRequest, null, false, true).FirstOrDefault();
                // If the package cannot be read as a deploy package this stays null, deployVersion
                // stays null as well, and the exception below is thrown.
                installRequest.OfflineDeployPackage = PackageInstaller.GetOfflineDeployPackage(installRequest, packageFile);

                if (installRequest.OfflineDeployPackage != null)
                {
                    deployVersion = new ApplicationVersion { Id = installRequest.OfflineDeployPackage.ApplicationVersionId };
                    // Once the package is accepted, its directory is moved into the download path,
                    // where the installer later looks for files.
                    DirectoryHelper.MoveDirectory(packageFile, Configuration.DownloadPath);
                }
            }
            else
            {
                // The null argument is where QueueDatabaseUpdate and StartTMDatabaseUpdate pass a
                // fixed application version id.
                deployVersion = new DeployServiceConsumer().GetApplicationVersion(installRequest.ApplicationId, stage.Id, stage.Branch, null, installRequest.ClientId);
            }
            
            if (deployVersion == null) { throw new HandledException("Unable to get application version information.");  }
            
            installRequest.ApplicationVersionId = deployVersion.Id;
            installRequest.ApplicationVersion = deployVersion;

            // Guards the nullable id before .Value is used when the installation is recorded.
            if (!installRequest.ApplicationVersionId.HasValue) { throw new HandledException("Couldn't identify application version."); }

            //Check if there isn't an install going on yet
            lock (installRequests)
            {
                // A second request for the same application and environment is refused while the
                // first is still queued. Requests for other applications or environments may wait
                // behind it.
                if (installRequests.Any(el => el is ApplicationInstallRequest && ((ApplicationInstallRequest)el).ApplicationId == installRequest.ApplicationId && el.EnvironmentId == installRequest.EnvironmentId))
                {
                    throw new HandledException("There is already an install request queued for this application on the given environment.");
                }

                if (currentInstallRequest != null && currentInstallRequest is ApplicationInstallRequest && ((ApplicationInstallRequest)currentInstallRequest).ApplicationId == installRequest.ApplicationId && currentInstallRequest.EnvironmentId == installRequest.EnvironmentId)
                {
                    throw new HandledException("There is already an install in progress for this application on the given environment.");
                }

                // Any configuration reapply blocks new installs, whatever application and
                // environment it belongs to.
                if (currentConfigurationInstallRequest != null) { throw new HandledException("There is already a configuration update in progress!"); }

                var installationsRepository = new InstallationsRepository(connectionString);

                //Enqueue the installation if not skipped
                if (!installRequest.SkipLogging)
                {
                    // The installation row is created inside the lock, so a rejected request never
                    // leaves a record, and its id becomes the key for results and logs.
                    installRequest.InstallationId = installationsRepository.EnqueueInstallation(installRequest.ApplicationId, installRequest.ApplicationVersionId.Value, deployVersion.Name, installRequest.UserName);
                }
                else
                {
                    // When logging is skipped no row is written, but a fresh id is still needed as
                    // the key in results.
                    installRequest.InstallationId = Guid.NewGuid();
                }

                installRequests.Enqueue(installRequest);
                
                // The id is returned while the lock is still held. The request may be dequeued as
                // soon as the lock is released.
                return installRequest.InstallationId.Value;
            }
        }

        /// <summary>
        /// Queues an update of database components only. The optional logger gets a message before
        /// every refusal, and HandledException is still thrown, so callers see both.
        /// </summary>
        public Guid QueueDatabaseUpdate(ApplicationInstallRequest databaseUpdateRequest, Action<LogEntry> logger = null, bool detachDatabase = false)
        {
            if (databaseUpdateRequest == null) { return Guid.Empty; }

            if (logger != null)
            {
                logger(new LogEntry("Starting update...", LogEntryTypes.Info));
            }

            //Get environment, identify stage
            var connectionString = Configuration.GetConnectionString(databaseUpdateRequest.ConnectionData);
            var stage = new EnvironmentsRepository(connectionString).GetEnvironmentStage(databaseUpdateRequest.EnvironmentId);

            if (stage == null) { throw new HandledException("Unable to identify stage for the environment " + databaseUpdateRequest.EnvironmentId.ToString()); }

            if (databaseUpdateRequest.IsOffline)
            {
                // Offline database updates are refused before any conflict check runs.
                throw new NotSupportedException();
            }

            //Check if there isn't an install going on yet
            lock (installRequests)
            {
                if (installRequests.Any(el => el is ApplicationInstallRequest && ((ApplicationInstallRequest)el).ApplicationId == databaseUpdateRequest.ApplicationId && el.EnvironmentId == databaseUpdateRequest.EnvironmentId))
                {
                    if (logger != null) { logger(new LogEntry("There is already an install request queued for this application on the given environment.", LogEntryTypes.Info)); }
                    throw new HandledException("There is already an install request queued for this application on the given environment.");
                }

                if (currentInstallRequest != null && currentInstallRequest is ApplicationInstallRequest && ((ApplicationInstallRequest)currentInstallRequest).ApplicationId == databaseUpdateRequest.ApplicationId && currentInstallRequest.EnvironmentId == databaseUpdateRequest.EnvironmentId)
                {
                    if (logger != null) { logger(new LogEntry("There is already an install in progress for this application on the given environment.", LogEntryTypes.Info)); }
                    throw new HandledException("There is already an install in progress for this application on the given environment.");
                }

                if (currentConfigurationInstallRequest != null)
                {
                    if (logger != null) { logger(new LogEntry("There is already a configuration update in progress!", LogEntryTypes.Error)); }
                    throw new HandledException("There is already a configuration update in progress!");
                }

                // With logging on, the update is pinned to the version of the last completed HRP
                // platform installation, so the databases are updated to match what is installed
                // rather than to the newest release.
                if (!databaseUpdateRequest.SkipLogging)
                {
                    var installationsRepository = new InstallationsRepository(connectionString);

                    var lastCompletedInstallation = installationsRepository.GetLatestCompletedInstallation(Constants.HRPPlatformApplicationId, true);
                    if (lastCompletedInstallation == null)
                    {
                        if (logger != null) { logger(new LogEntry("There is no successful installation on this environment!", LogEntryTypes.Info)); }
                        throw new HandledException("There is no successful installation on this environment!");
                    }

                    // The version id is taken from the completed installation and passed to the
                    // deploy service, which returns that exact version with its components.
                    databaseUpdateRequest.ApplicationVersionId = lastCompletedInstallation.ApplicationVersionId;

                    //Get components
                    var deployVersion = new DeployServiceConsumer().GetApplicationVersion(databaseUpdateRequest.ApplicationId, stage.Id, stage.Branch, databaseUpdateRequest.ApplicationVersionId, databaseUpdateRequest.ClientId);
                    databaseUpdateRequest.ApplicationVersion = deployVersion;

                    // The components to install must come with the request. This check runs before
                    // anything is written, so an empty list leaves no installation row.
                    if (databaseUpdateRequest.ComponentsToInstall == null || databaseUpdateRequest.ComponentsToInstall.Count == 0) {
                        if (logger != null) { logger(new LogEntry("There are no components to install specified.", LogEntryTypes.Info)); }
                        throw new HandledException("There are no components to install specified.");
                    }

                    //Enqueue the installation
                    databaseUpdateRequest.InstallationId = installationsRepository.EnqueueInstallation(databaseUpdateRequest.ApplicationId, databaseUpdateRequest.ApplicationVersionId.Value, deployVersion.Name, databaseUpdateRequest.UserName);

                    //Setup database update
                    SetupDatabaseUpdate(databaseUpdateRequest, databaseUpdateRequest.InstallationId.Value, installationsRepository);
                }
                else
                {
                    // With logging skipped, no version is resolved and no items are created. The
                    // request is queued with whatever version and components the caller set.
                    databaseUpdateRequest.InstallationId = Guid.NewGuid();
                }

                installRequests.Enqueue(databaseUpdateRequest);

                if (logger != null)
                {
                    // A count of 1 means this request is the only one waiting in the queue.
                    if (installRequests.Count == 1)
                    {
                        logger(new LogEntry("Update will start in a moment.", LogEntryTypes.Info));
                    }
                    else
                    {
                        logger(new LogEntry("The update is placed in queue, please wait for the current installation to finish.", LogEntryTypes.Info));
                    }
                }

                return databaseUpdateRequest.InstallationId.Value;
            }
        }

        /// <summary>
        /// Conflicts are checked under the queue lock, but the request itself is never queued. It
        /// is tracked only through currentConfigurationInstallRequest and the remaining-components
        /// counter.
        /// </summary>
        public void ReapplyConfiguration(ApplyConfigurationRequest configurationInstallRequest, Action<LogEntry> logger = null)
        {
            //Check if there isn't an install going on yet
            lock (installRequests)
            {
                // Compares the application and environment of every queued request with the
                // reapply target.
                if (installRequests.Any(el => ((ApplicationInstallRequest)el).ApplicationId == configurationInstallRequest.ApplicationId && el.EnvironmentId == configurationInstallRequest.EnvironmentId))
                {
                    if (logger != null) { logger(new LogEntry("There is already an install request queued for this application on the given environment.", LogEntryTypes.Error)); }
                    throw new HandledException("There is already an install request queued for this application on the given environment.");
                }

                if (currentInstallRequest != null && currentInstallRequest is ApplicationInstallRequest && ((ApplicationInstallRequest)currentInstallRequest).ApplicationId == configurationInstallRequest.ApplicationId && currentInstallRequest.EnvironmentId == configurationInstallRequest.EnvironmentId)
                {
                    if (logger != null) { logger(new LogEntry("There is already an install in progress for this application on the given environment.", LogEntryTypes.Error)); }
                    throw new HandledException("There is already an install in progress for this application on the given environment.");
                }

                if (currentConfigurationInstallRequest != null)
                {
                    if (logger != null) { logger(new LogEntry("There is already a configuration update in progress!", LogEntryTypes.Error)); }
                    throw new HandledException("There is already a configuration update in progress!");
                }
            }
            var connectionString = Configuration.GetConnectionString(configurationInstallRequest.ConnectionData);

            // Requires a last installation of the application. A null result ends the call before
            // any agent is contacted.
            var lastInstallation = new InstallationsRepository(connectionString).GetLastInstallation(configurationInstallRequest.ApplicationId, true);

            if (lastInstallation == null)
            {
                if (logger != null) { logger(new LogEntry("The last installation of this application on the given environment is not successfull.", LogEntryTypes.Error)); }
                throw new HandledException("The last installation of this application on the given environment is not successfull.");
            }

            if (logger!=null) { logger(new LogEntry("Starting configuration update...", LogEntryTypes.Info)); }

            // The agent calls run on a pool thread so the caller returns right after the checks.
            // From here on, errors reach only the log and the optional logger.
            ThreadPool.QueueUserWorkItem((o) =>
            {
                try
                {
                    var agentsRepository = new AgentsRepository(connectionString);

                    // Set at the start of the work item, so the queue methods refuse new installs
                    // while agents are being contacted.
                    currentConfigurationInstallRequest = configurationInstallRequest;
                    // The loop's own count, so no agent's report can end the reapply while agents
                    // are still being contacted.
                    Interlocked.Increment(ref this.nrOfRemainingComponents);

                    // Database components are excluded, because configuration is applied only to
                    // components that run on agent servers.
                    var components = new ComponentsRepository(connectionString).GetInstalledComponents(configurationInstallRequest.ApplicationId).Where(el => el.Type != (int)ComponentTypes.Database).ToList();

                    for (int i = 0; i < components.Count; i++)
                    {
                        var component = components[i];
                        var agentComponents = agentsRepository.GetAgentComponentByComponentId(component.Id);

                        for (int j = 0; j < agentComponents.Count; j++)
                        {
                            var agentComponent = agentComponents[j];
                            // Only active agent components with a known installed version get a
                            // configuration. That version is sent back to the agent as the version
                            // to configure.
                            if (agentComponent.IsActive && agentComponent.Version != null)
                            {
                                // Picks the agent's most recent installation run of this component
                                // by start date. Its Success flag decides whether the agent is
                                // included, and its id is sent so the agent can tie the
                                // configuration to that run.
                                var agentInstallationComponent = agentComponent.Agent.AgentInstallationComponents.OrderByDescending(el => el.StartDate).Where(el => el.InstallationComponent.ComponentId == agentComponent.ComponentId).FirstOrDefault();
                                if (agentInstallationComponent.Success)
                                {
                                    // Counted before the call, because the agent may report back
                                    // before the call returns. Each count expects one later
                                    // FinishReapplyConfiguration call.
                                    Interlocked.Increment(ref this.nrOfRemainingComponents);
                                    // Each qualifying agent is called over WCF at its IP with a
                                    // synchronous InstallConfig, so the agents are contacted one
                                    // after another.
                                    UsingServiceClient.Do(AgentCommunicator.BuildAgentServiceConsumer(agentComponent.Agent.IP), (DeploySlaveServiceReference.DeploySlaveServiceClient client) =>
                                    {
                                        client.InstallConfig(new InstallConfigurationRequest
                                        {
                                            AgentId = agentComponent.Agent.Id,
                                            ComponentId = agentComponent.ComponentId,
                                            ConnectionData = configurationInstallRequest.ConnectionData,
                                            Version = new ComponentVersion { Version = agentComponent.Version },
                                            AgentComponentInstallationId = agentInstallationComponent.Id
                                        });
                                    });
                                }
                            }
                        }
                    }
                    // Releases the loop's own count. This ends the reapply when every contacted
                    // agent has already reported, or when no agent had a configuration to apply.
                    FinishReapplyConfiguration();
                }
                catch (Exception ex)
                {
                    Log.Error(ex.GetAllMessages());
                    if (logger != null) { logger(new LogEntry(ex.Message, LogEntryTypes.Error)); }
                    // On failure both the flag and the counter are reset, so a new install or
                    // reapply is allowed at once, even if some agents were already contacted.
                    currentConfigurationInstallRequest = null;
                    this.nrOfRemainingComponents = 0;
                }
            });
        }

        /// <summary>
        /// Agents call this once per finished configuration, and the reapply's loop once when it
        /// has contacted every agent. When the counter reaches zero the reapply is marked done and
        /// the realtime hub is told, with the value 1 passed next to the message.
        /// </summary>
        public void FinishReapplyConfiguration()
        {
            if (Interlocked.Decrement(ref nrOfRemainingComponents) == 0)
            {
                currentConfigurationInstallRequest = null;
                Realtime.ComponentInstallationItemHub.Instance.SendReapplyConfigMessage("Finished configuration!", 1);
            }
        }

        /// <summary>
        /// True while an install or a configuration reapply is in progress.
        /// </summary>
        public bool RunningInstallOrReconfiguration()
        {
            return currentConfigurationInstallRequest != null || currentInstallRequest != null;
        }

        /// <summary>
        /// Downloads one fixed DLL over FTP into an "UpdatedEdmx" folder under the download path.
        /// The folder is created on first use.
        /// </summary>
        private void DownloadEDMX(FtpConnectionInfo ftpConnection)
        {
            var ftpCon = new FTPClient(ftpConnection);
            var subDirectoryName = "UpdatedEdmx";
            var folder = Path.Combine(Configuration.DownloadPath, subDirectoryName);

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            ftpCon.DownloadFile("SELDANOR.PM.DAL.Entities.dll", folder,
                percent =>
                {
                    // The carriage return rewrites the same console line, so the progress shows as
                    // one updating percentage.
                    Console.Write("\rDownload progress: {0}%", (int)percent);
                });
        }

        /// <summary>
        /// Sends a specific command to all agents of the environment.
        /// </summary>
        /// <param name="environmentId">The environment for which to send the command.</param>
        /// <param name="command">The command.</param>
        /// <param name="data">Data that should be sent too.</param>
        public void SendCommand(Guid environmentId, string command, object data)
        {
            try
            {
                Log.Warn("SendCommand: " + command);

                // This command is handled partly here. The payload holds FTP details, and the DLL
                // is downloaded to this host first.
                if (command == "UpdateEdmxCommand")
                {
                    Log.Info("Downloading edmx dll.");
                    // Serializing and then deserializing with Json.NET turns whatever object shape
                    // the caller sent, such as an anonymous object or a dictionary, into
                    // FtpConnectionInfo when the property names match.
                    DownloadEDMX(Newtonsoft.Json.JsonConvert.DeserializeObject<FtpConnectionInfo>(Newtonsoft.Json.JsonConvert.SerializeObject(data)));

                    // The FTP details are cleared, so the agents receive the command with null
                    // data.
                    data = null;
                }

                            var adminConnectionString = Configuration.GetAdminConnectionString();

                            //Get the environment
                            var connectionData = new EnvironmentsRepository(adminConnectionString).GetEnvironmentConnectionData(environmentId, true);
                            var connectionString = Configuration.GetConnectionString(connectionData);

                            var commandBatchesRepository = new CommandBatchesRepository(connectionString);

                            // new Guid() is Guid.Empty. Only CLEAR_CACHE replaces it, so every
                            // other command is sent with an empty BatchId.
                            var batchId = new Guid();

                            if (command == "CLEAR_CACHE") {
                                // For CLEAR_CACHE the data must be a JSON string. Its ToString()
                                // is parsed into ClearCacheData to read the batch id, and it is
                                // parsed again per agent for the company id.
                                batchId = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<ClearCacheData>(data.ToString()).BatchId;
                            }

                            //Get the agents
                            var agentsRepository = new AgentsRepository(connectionString);
                            var agents = agentsRepository.GetAgents(includeComponents: false, includeAgentInstallations: false);

                            // The call is refused unless at least one agent is active. Once it
                            // passes, every agent returned, active or not, is sent the command.
                            if (agents == null || !agents.Any() || !agents.Any(el => el.IsActive))
                            {
                                throw new HandledException("Didn't find any agents!");
                            }

                            Log.Info($"Found {agents.Count} servers, sending command '{command}'.");

                            foreach (var agent in agents)
                            {
                                //New feature ignorable, related to clearing cache
                                object dataToSend;

                                Log.Info($"SendCommand server: {agent.IP}");
                                if (command == "CLEAR_CACHE")
                                {
                                    // One batch step is recorded per agent before the command is
                                    // sent, so batch progress can be tracked per server.
                                    commandBatchesRepository.AddCommandBatchStepsForAgent(batchId, agent.Id);
                                    // For cache clearing the agent gets only the company id, not
                                    // the whole payload.
                                    dataToSend = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<ClearCacheData>(data.ToString()).CompanyId;
                                }
                                else {
                                    dataToSend = data;
                                }
                                 //End new feature

                                try
                                {
                                    UsingServiceClient.Do(AgentCommunicator.BuildAgentServiceConsumer(agent.IP), (DeploySlaveServiceReference.DeploySlaveServiceClient client) =>
                                    {
                                        // The call completes before Do closes the proxy (an async call
                                        // started here was cut off by the Close and never arrived). A
                                        // failure is logged for this agent and the loop goes on.
                                        client.SendCommand(new SendCommandRequest
                                        {
                                            AgentId = agent.Id,
                                            Command = command,
                                            ConnectionData = connectionData,
                                            Data = dataToSend,
                                            BatchId = batchId
                                        });
                                    });
                                }
                                catch (Exception ex)
                                {
                                    Log.Error($"SendCommand to {agent.IP} failed.", ex);
                                }
                            }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so callers cannot tell whether the command
                // reached any agent.
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Returns null both for an unknown id and for an install that is still running, because
        /// results is written only when an install ends.
        /// </summary>
        public InstallResult GetApplicationInstallResult(Guid installationId)
        {
            if (!results.ContainsKey(installationId)) { return null; }
            return results[installationId];
        }

        /// <summary>
        /// Runs on the polling loop. It starts the next queued request when nothing else is running
        /// and returns as soon as the install has been handed to the installer. The install's
        /// completion comes back later through the callback.
        /// </summary>
        private void HandleNextInstallRequest()
        {
            // A cheap check made without the lock. A set currentInstallRequest also covers a TM
            // update or a started install whose callback has not run yet.
            if (installRequests == null || installRequests.Count == 0 || currentInstallRequest != null) { return; }

            lock (installRequests)
            {
                // Dequeued under the same lock the queue methods use, so a request cannot be
                // checked and removed at the same time. A TM update sets currentInstallRequest
                // under this lock too, so it is checked again here before it is replaced.
                if (currentInstallRequest != null) { return; }
                currentInstallRequest = installRequests.Dequeue();
            }

            if (currentInstallRequest == null) { return; }

            // For online installs with sync enabled, log synchronization for the target
            // environment is started on a separate task so the install does not wait for it.
            if (!currentInstallRequest.IsOffline && Configuration.Data.Sync)
            {
                var task = new Task(() => {
                    InstallationLogsSynchronizer.Instance.Initialize(currentInstallRequest.ConnectionData, currentInstallRequest.EnvironmentId);
                });
                task.Start();
            }

            bool installedSuccessfully = false;

            try
            {
                if (currentInstallRequest is ApplicationInstallRequest)
                {
                    // A request that lists components to install, as QueueDatabaseUpdate's do,
                    // runs in databases-only mode.
                    var onlyDatabases = (currentInstallRequest as ApplicationInstallRequest).ComponentsToInstall != null;
                    // The callback runs when the installer finishes, possibly on another thread.
                    // Its finally block is the only place that clears currentInstallRequest for
                    // queued installs, which lets the loop dequeue again.
                    InstallApplication(currentInstallRequest as ApplicationInstallRequest, (InstallResult result) =>
                    {
                        try
                        {
                            installedSuccessfully = result.IsSuccess;

                            // Sync runs again after the install, so the installation's final logs
                            // are copied too, but only when the request was logged and has a real
                            // id.
                            if (currentInstallRequest != null && Configuration.Data.Sync && !currentInstallRequest.SkipLogging)
                            {
                                if (currentInstallRequest.InstallationId.GetValueOrDefault() != Guid.Empty)
                                {
                                    InstallationLogsSynchronizer.Instance.Initialize(currentInstallRequest.ConnectionData, currentInstallRequest.EnvironmentId);
                                }
                            }

                            // Add to dictionary
                            results.Add(currentInstallRequest.InstallationId.Value, result);

                            // Call verification
                            try
                            {
                                if (installedSuccessfully)
                                {
                                    var url = Configuration.DeployWebUrl;
                                    System.Net.WebClient client = new System.Net.WebClient();
                                    // The query path is appended straight onto DeployWebUrl, so
                                    // the configured URL must end with a slash.
                                    url += "api/VerifyProfileSettings?environmentId=" + currentInstallRequest.EnvironmentId.ToString() + "&installationId=" + currentInstallRequest.InstallationId.Value.ToString();
                                    // Fire and forget. The response is never read, and errors
                                    // raised after the request starts do not reach this catch.
                                    client.DownloadStringAsync(new Uri(url));
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Error("Deploy.Web call for verification failed. Error: " + ex.Message);
                            }

                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex);
                        }
                        finally
                        {
                            //Mark the request as finished
                            currentInstallRequest = null;
                            // Disposing and nulling the installer keeps late agent callbacks from
                            // reaching the finished install.
                            if (packageInstaller != null) { packageInstaller.Dispose(); packageInstaller = null; }
                        }
                    }, onlyDatabases, dequeued: true);
                }
            }
            catch (Exception ex)
            {
                // Reached only when InstallApplication throws before returning. The failure is
                // stored as a result and logged for the installation, and the engine is released
                // just as the callback would release it.
                if (currentInstallRequest != null)
                {
                    results.Add(currentInstallRequest.InstallationId.Value, new InstallResult { Exception = ex.Message });

                    if (currentInstallRequest is ApplicationInstallRequest)
                    {
                        InstallLogger.Instance.AddInstallationLog((currentInstallRequest as ApplicationInstallRequest), ex.Message, InstallLogTypes.Error, currentInstallRequest.ComponentId.ToString());
                    }

                    // Tells the installer to close the installation as failed with the exception
                    // text, before it is disposed.
                    packageInstaller?.FinishInstallation(false, ex.Message);

                    //Mark the request as finished
                    currentInstallRequest = null;
                    if (packageInstaller != null) { packageInstaller.Dispose(); packageInstaller = null; }
                }

                Log.Error(ex);
            }
        }

        /// <summary>
        /// Starts an install directly. It returns as soon as the installer's InstallPackage call
        /// returns, and the callback receives the final result.
        /// </summary>
        public void InstallApplication(ApplicationInstallRequest applicationInstallRequest, Action<InstallResult> callback, bool onlyDatabases = false, bool dequeued = false)
        {
            if (applicationInstallRequest == null) { return; }

            // A direct caller is refused while any request is still waiting in the queue. The callback then gets a
            // result holding only the exception text, and no installer is created.
            // A request the polling loop has just dequeued is the one whose turn it is (the others wait behind it).
            if (!dequeued && installRequests != null && installRequests.Any())
            {
                if (callback != null) { callback(new InstallResult { Exception = "There is already an installation in progress..." }); }

                return;
            }

            // The request must already carry its ApplicationVersion, because its Name is logged
            // before the installer starts.
            InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, "Installing application version: " + applicationInstallRequest.ApplicationVersion.Name, InstallLogTypes.Info, applicationInstallRequest.ComponentId.ToString());

            // Stored in the field so that the agent callbacks and the completion cleanup reach
            // this installer.
            packageInstaller = new PackageInstaller(applicationInstallRequest, callback);
            // The offline deploy package read in QueueApplicationInstall is passed only for
            // offline requests. Online requests pass null.
            packageInstaller.InstallPackage(applicationInstallRequest.IsOffline ? applicationInstallRequest.OfflineDeployPackage : null, onlyDatabases);
        }

        private void InitializeLogging()
        {
            // Before each entry is added, the log is tagged with this machine's name and this
            // application's name. The hook returns true for every entry.
            Log.BeforeAdd = (item) =>
            {
                Log.SetProperty("server", System.Environment.MachineName);
                Log.SetProperty("application", this.GetName());
                return true;
            };
        }

        /// <summary>
        /// Passes the call to PackageDownloader with all arguments unchanged.
        /// </summary>
        public FileStream GetComponentFileStream(Guid componentId, string version, string fileName = null, bool isDatabase = false, string stage = null, string componentName = null)
        {
            return PackageDownloader.Instance.GetComponentFileStream(componentId, version, fileName, isDatabase, stage, componentName);
        }

        /// <summary>
        /// Passes the call to PackageDownloader with all arguments unchanged.
        /// </summary>
        public long GetComponentFileSize(Guid componentId, string version, string fileName = null, bool isDatabase = false, string stage = null, string componentName = null)
        {
            return PackageDownloader.Instance.GetComponentFileSize(componentId, version, fileName, isDatabase, stage, componentName);
        }

        /// <summary>
        /// Passes an agent's completion report to the current installer. If no installer is set,
        /// the resulting exception is caught and only logged.
        /// </summary>
        public void FinishAgentComponentInstallation(Guid agentComponentInstallationId, string version, bool success)
        {
            try
            {
                packageInstaller.FinishAgentComponentInstallation(agentComponentInstallationId, version, success);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Ignored when no installer is set, because a start notice for an install that already
        /// ended has nothing to update.
        /// </summary>
        public void SetComponentAsStarted(Guid agentInstallationComponentId, bool succes)
        {
            try
            {
                if (packageInstaller != null)
                    packageInstaller.SetComponentAsStarted(agentInstallationComponentId, succes);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
               
        /// <summary>
        /// Stores the admin connection settings, then refines them with the environment id and SQL
        /// server IP found through that connection.
        /// </summary>
        public void SetAdminConnectionData(ConnectionData connectionData, ConnectionData logConnectionData, Guid clientId, bool sync)
        {
            Configuration.SetAdminConnectionData(connectionData, logConnectionData, clientId, sync);
            if (connectionData.CanConnect())
            {
                var profileSettings = new ProfileSettingsRepository(Configuration.GetConnectionString(connectionData));

                var environmentId = Guid.Empty;
                // An environment id is applied only if the profile setting parses as a non-empty
                // Guid. A missing or unreadable setting leaves the stored configuration unchanged.
                Guid.TryParse(profileSettings.GetProfileSettingValue("DEPLOY:EnvironmentId") ?? string.Empty, out environmentId);
                if (environmentId != Guid.Empty)
                {
                    Configuration.UpdateAdminConnectionData(environmentId);
                }
            }

            // The IP is looked up through the master database of the same server, and this step
            // runs whether or not the admin database was reachable above.
            var masterConnectionData = connectionData.Clone();
            masterConnectionData.Database = "master";
            string instanceName;
            var ip = DatabaseManager.GetSqlServerIp(masterConnectionData, out instanceName);

            Configuration.UpdateAdminConnectionData(null, ip);
        }

        /// <summary>
        /// Passes the call to FileHelper unchanged.
        /// </summary>
        public Stream GetFile(string fileName)
        {
            return FileHelper.GetFile(fileName);
        }

        /// <summary>
        /// Passes the call to FileHelper unchanged.
        /// </summary>
        public long GetFileSize(string fileName)
        {
            return FileHelper.GetFileSize(fileName);
        }

        /// <summary>
        /// Creates one in-progress installation item per database to update, attached to the id
        /// passed as the second argument. Both callers pass the installation id they have just
        /// enqueued, so progress is tracked per database.
        /// </summary>
        public void SetupDatabaseUpdate(ApplicationInstallRequest databaseUpdateRequest, Guid lastCompletedInstallation, InstallationsRepository installationsRepository)
        {
            //DB components
            var dbComponentsToInstall = databaseUpdateRequest.ComponentsToInstall.Where(el => el.Type == ComponentTypes.Database).ToList();
            // Only components of the database type get items. The number of items is the number of
            // database components times the number of databases each one resolves to.
            for (int i = 0; i < dbComponentsToInstall.Count; i++)
            {
                // When the request names its databases, each named database gets an item recorded
                // with its company database id and VersionToStart, and the item id is stored back
                // on the request's list.
                if (databaseUpdateRequest.DatabasesToRun != null && databaseUpdateRequest.DatabasesToRun.Count > 0) //Attached databases: PM, WC?, TM
                {
                    for (int j = 0; j < databaseUpdateRequest.DatabasesToRun.Count; j++)
                    {
                        databaseUpdateRequest.DatabasesToRun[j].InstallationComponentItemId =
                            installationsRepository.AddComponentInstallationItem(InstallationStatus.InProgress,
                                                                                    databaseUpdateRequest.DatabasesToRun[j].CompanyDatabaseId.ToString(),
                                                                                    databaseUpdateRequest.DatabasesToRun[j].VersionToStart,
                                                                                    dbComponentsToInstall[i].Id,
                                                                                    lastCompletedInstallation);
                    }
                }
                else
                {
                    //Special DB's
                    List<CompanyDatabase> companyDatabases = null;
                    // Otherwise the target databases come from settings. An "ApplicationId"
                    // component setting for the stage names the application whose company
                    // databases are updated.
                    var components = new DeployServiceConsumer().GetComponentSettings(dbComponentsToInstall[i].Id, databaseUpdateRequest.ApplicationVersion.StageId);
                    if (components.ContainsKey("ApplicationId"))
                    {
                        companyDatabases = AdminConnector.GetDatabasesByApplication(DataConverter.ToGuid(components["ApplicationId"]), databaseUpdateRequest.ConnectionData);
                    }
                    else if (dbComponentsToInstall[i].Id == Constants.PmDbComponentId)
                    {
                        companyDatabases = AdminConnector.GetDatabasesByApplication(Constants.PeopleApplicationId, databaseUpdateRequest.ConnectionData);
                    }
                    else if (dbComponentsToInstall[i].Id == Constants.TmDbComponentId)
                    {
                        companyDatabases = AdminConnector.GetDatabasesByApplication(Constants.TmApplicationId, databaseUpdateRequest.ConnectionData);
                    }
                    else if (dbComponentsToInstall[i].Id == Constants.AdminDatabaseComponent)
                    {
                        companyDatabases = AdminConnector.GetDatabasesByApplication(Constants.AdminApplicationId, databaseUpdateRequest.ConnectionData);
                    }

                    if (companyDatabases != null && companyDatabases.Any())
                    {
                        for (int j = 0; j < companyDatabases.Count; j++)
                        {
                            // Here the list is kept on the component itself, not on the request,
                            // and is created the first time a database is added.
                            if (dbComponentsToInstall[i].DatabasesToRun == null)
                            {
                                dbComponentsToInstall[i].DatabasesToRun = new List<DatabasesToRun>();
                            }
                            var componentInstallationItemId = installationsRepository.AddComponentInstallationItem(InstallationStatus.InProgress, companyDatabases[j].Id.ToString(), companyDatabases[j].Version, dbComponentsToInstall[i].Id, lastCompletedInstallation);
                            // Each new item is also pushed to the realtime hub at once, so clients
                            // see the database as in progress before the install starts.
                            Realtime.ComponentInstallationItemHub.Instance.SendMessage(componentInstallationItemId, (int)InstallationStatus.InProgress, companyDatabases[j].Id.ToString(), companyDatabases[j].Version);
                            dbComponentsToInstall[i].DatabasesToRun.Add(new DatabasesToRun
                            {
                                CompanyDatabaseId = companyDatabases[j].Id,
                                InstallationComponentItemId = componentInstallationItemId
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update/ Install TM database based upon the parameters
        /// </summary>
        /// <param name="environmentId">Guid - Environment ID</param>
        /// <param name="databaseName">string - Database name</param>
        /// <param name="instanceId">Guid - Instance ID</param>
        /// <returns>GUID - Install request if of the TM</returns>
        public Guid StartTMDatabaseUpdate(Guid environmentId, string databaseName, Guid instanceId)
        {
            if (string.IsNullOrWhiteSpace(databaseName)) { return Guid.Empty; }

            // Create install request
            var installRequestId = Guid.Empty;

            var createdCompanyId = Guid.Empty;
            //key[0] - environmentId, key[1] - databaseName
            var databaseUpdateKey = environmentId + "_" + databaseName;
            string connectionString = null;
            ConnectionData connectionData = null;

            try
            {
                // Only supported when the platform is present. Otherwise NotSupportedException
                // goes to the catch below, and Guid.Empty is returned.
                if (Configuration.Data.HasPlatform)
                {
                    lock (installRequests)
                    {
                        if (installRequests.Any(el => el is ApplicationInstallRequest && ((ApplicationInstallRequest)el).ApplicationId == Constants.HRPPlatformApplicationId && el.EnvironmentId == environmentId))
                        {
                            throw new HandledException("There is already an install request queued for this application on the given environment.");
                        }

                        // The update does not queue, so an install of any application refuses it.
                        if (currentInstallRequest != null)
                        {
                            throw new HandledException("There is already an install in progress.");
                        }
                    }

                    // Checked outside the queue lock, against running TM updates only.
                    if (TMUpdates.Any(el => el.Key == databaseUpdateKey))
                    {
                        throw new HandledException("There is already an update of this database on this environment");
                    }

                    //Get environment from admin database
                    var environmentsRepository = new EnvironmentsRepository(Configuration.GetAdminConnectionString());
                    connectionData = environmentsRepository.GetEnvironmentConnectionData(environmentId);
                    connectionString = Configuration.GetConnectionString(connectionData);

                    //Identify stage
                    var stage = new EnvironmentsRepository(connectionString).GetEnvironmentStage(environmentId);

                    if (stage == null) { throw new HandledException("Unable to identify stage for the environment " + environmentId.ToString()); }

                    //Get the last completed installation to update the TM database
                    var installationsRepository = new InstallationsRepository(connectionString);
                    var lastCompletedInstallation = installationsRepository.GetLastInstallation(Constants.HRPPlatformApplicationId, true);

                    // The update is pinned to the last installation's version, so the database is
                    // brought to the version the environment runs.
                    if (lastCompletedInstallation == null) { throw new HandledException("The last installation wasn't succesfull on this environment!"); }

                    //Create new company which will be used only here
                    var companiesRepository = new CompaniesRepository(connectionString);
                    var modelDomainId = companiesRepository.GetModelCompanyDomain();

                    if (modelDomainId == Guid.Empty) { throw new HandledException("Model domain does not exists!"); }

                    // A temporary company is created from the model domain, named after the
                    // database with "_Company" appended: a database "X" gives "X_Company". It
                    // exists only to own the database during the update and is deleted afterwards.
                    createdCompanyId = companiesRepository.CreateCompany(databaseName + "_Company", modelDomainId);

                    if (createdCompanyId == Guid.Empty) { throw new HandledException("Cannot create new company!"); }

                    // Attaches the database to that company as a TM database on the given
                    // instance. The company database id returned is the one update target.
                    var companyDatabaseId = companiesRepository.AttachDatabaseToCompany(databaseName, createdCompanyId, Constants.TmApplicationId, instanceId);

                    // Identify the TM component and create DatabasesToRun model
                    var componentsToInstall = new List<Component>();

                    // TM Database Component
                    componentsToInstall.Add(new Component { Id = Constants.TmDbComponentId, Type = ComponentTypes.Database });

                    // Create array of databases to run
                    var compDatabases = new List<DatabasesToRun>();
                    // Gives the request a single named database, so SetupDatabaseUpdate takes its
                    // branch for databases named on the request.
                    compDatabases.Add(new DatabasesToRun { CompanyDatabaseId = companyDatabaseId });

                    var applicationInstallRequest = new ApplicationInstallRequest(connectionData, 0, environmentId, Constants.HRPPlatformApplicationId);
                    var deployVersion = new DeployServiceConsumer().GetApplicationVersion(applicationInstallRequest.ApplicationId, stage.Id, stage.Branch, lastCompletedInstallation.ApplicationVersionId, Configuration.Data.ClientId);

                    applicationInstallRequest.ApplicationVersion = deployVersion;
                    applicationInstallRequest.ApplicationVersionId = deployVersion.Id;

                    // The id is stored on the request and kept for the return value. An empty id
                    // from the repository means nothing was enqueued.
                    installRequestId = (Guid)(applicationInstallRequest.InstallationId = installationsRepository.EnqueueInstallation(applicationInstallRequest.ApplicationId, applicationInstallRequest.ApplicationVersionId.Value, deployVersion.Name, applicationInstallRequest.UserName));

                    if (installRequestId == Guid.Empty) { throw new HandledException("Cannot enqueue update!"); }

                    applicationInstallRequest.ComponentsToInstall = componentsToInstall;
                    applicationInstallRequest.DatabasesToRun = compDatabases;

                    SetupDatabaseUpdate(applicationInstallRequest, applicationInstallRequest.InstallationId.Value, installationsRepository);

                    lock (installRequests)
                    {
                        // Checked again, since the polling loop may have started an install after the
                        // check above. This comes before the update is registered, so the catch below
                        // leaves the running install alone.
                        if (currentInstallRequest != null) { throw new HandledException("There is already an install in progress."); }

                        // Registered before the install starts, so a second call for the same key is
                        // refused from this point.
                        TMUpdates.Add(databaseUpdateKey, installRequestId);
                        // Set directly because this update skips the queue. The polling loop then
                        // dequeues nothing until the callback clears it, and the queue methods count
                        // it as a running install.
                        currentInstallRequest = applicationInstallRequest;
                    }

                    // The install runs on a new task in databases-only mode, so the caller gets
                    // the installation id at once and polls GetTMUpdateStatus.
                    new Task(() => {
                        try
                        {
                            InstallApplication(applicationInstallRequest, (InstallResult result) =>
                            {
                                //Delete created company
                                companiesRepository.DeleteCompany(connectionData, createdCompanyId);

                                TMUpdates.Remove(databaseUpdateKey);

                                currentInstallRequest = null;
                                if (packageInstaller != null) { packageInstaller.Dispose(); packageInstaller = null; }

                            }, true);
                        }
                        catch (Exception ex)
                        {
                            // Reached only when InstallApplication throws before returning. As in
                            // HandleNextInstallRequest, the installer closes the installation as
                            // failed, and its FinishInstallation runs the callback above, which
                            // releases the update. Without an installer it is released here.
                            Log.Error(ex);
                            if (packageInstaller != null) { packageInstaller.FinishInstallation(false, ex.Message); }
                            else { TMUpdates.Remove(databaseUpdateKey); currentInstallRequest = null; companiesRepository.DeleteCompany(connectionData, createdCompanyId); }
                        }
                    }).Start();
                }
                else
                {
                    throw new NotSupportedException();
                }

            }
            catch (Exception ex)
            {
                // If a step after enqueueing throws, the id already assigned is still returned, so
                // the caller can look up the installation's status.
                Log.Error(ex);
                // Only an update this call registered is undone: a call refused (or failed) before that leaves the
                // running install and the other update's entry alone.
                var registered = TMUpdates.TryGetValue(databaseUpdateKey, out var registeredId) && registeredId == installRequestId;
                if (registered)
                {
                    currentInstallRequest = null;
                    if (packageInstaller != null) { packageInstaller.Dispose(); packageInstaller = null; }
                }

                // Delete created company
                new CompaniesRepository(connectionString).DeleteCompany(connectionData, createdCompanyId);

                if (registered) { TMUpdates.Remove(databaseUpdateKey); }
            }

            // Returns the id of the enqueued installation, or Guid.Empty if the update was not
            // enqueued.
            return installRequestId;
        }

        /// <summary>
        /// Get Environment GUID from HRP setting table
        /// </summary>
        /// <param name="server">string</param>
        /// <returns>Guid</returns>
        public Guid GetPlatformEnvironmentId(string server)
        {
            // Reads the setting through the stored admin connection data, whatever the server
            // argument holds.
            var environmentsRepository = new ProfileSettingsRepository(Configuration.GetConnectionString(Configuration.Data.ConnectionData.Clone()));
            Guid envID = new Guid();
            var environmentParam = environmentsRepository.GetProfileSettingValue("DEPLOY:EnvironmentId");
            // A missing or unparsable setting leaves envID as Guid.Empty, which is what the caller
            // gets back.
            Guid.TryParse(environmentParam, out envID);

            return envID;
        }

        /// <summary>
        /// Finds the platform instance entry whose connection matches the environment's database,
        /// using the given server as the instance name when one is passed.
        /// </summary>
        public Guid GetPlatformInstanceId(Guid environmentId, string server)
        {
            var environmentsRepository = new EnvironmentsRepository(Configuration.GetAdminConnectionString());
            ConnectionData connectionData = environmentsRepository.GetEnvironmentConnectionData(environmentId);
            string connectionString = Configuration.GetConnectionString(connectionData);
            var detachedDatabaseConnectionData = connectionData;
            if (!String.IsNullOrWhiteSpace(server))
            {
                // A non-blank server replaces the instance part of the connection data before the
                // lookup.
                detachedDatabaseConnectionData.Instance = server;
            }
            var instanceRig = new EnvironmentsRepository(connectionString).GetPlatformInstanceId(detachedDatabaseConnectionData);

            // Returns Guid.Empty when no matching instance is found.
            if (instanceRig == null) { return Guid.Empty; }

            return instanceRig.Id;
        }

        public int GetTMUpdateStatus(Guid environmentId, Guid installationId)
        {
            // The environment's database is reached through the admin database's record of its
            // connection data.
            var installationsRepository = new InstallationsRepository(Configuration.GetConnectionString(new EnvironmentsRepository(Configuration.GetAdminConnectionString()).GetEnvironmentConnectionData(environmentId)));

            var result = installationsRepository.GetInstallation(installationId);

            if (result != null)
            {
                //0 - Install in progress; 1 - Install performed; 2 - Error on install
                return (int)result.Status;
            }

            //If result is null we return 2 since this can only happen if there is a fail outside of
            //the StartTMDatabaseUpdate method, otherwise it will return 3, User input error
            return (int)InstallationStatus.Error;
        }

        public string GetTMUpdateLogs(Guid environmentId, Guid installationId, int count, int take)
        {
            // The installation's logs are read from the environment's database, with count and
            // take passed to the repository unchanged, and the list is returned as a JSON string.
            var installationsRepository = new InstallationsRepository(Configuration.GetConnectionString(new EnvironmentsRepository(Configuration.GetAdminConnectionString()).GetEnvironmentConnectionData(environmentId)));
            var results = installationsRepository.GetAllInstallationLogs(installationId, count, take);
            return Newtonsoft.Json.JsonConvert.SerializeObject(results);
        }

        public bool GetTMIsActive(Guid environmentId)
        {
            var componentsRepository = new ComponentsRepository(Configuration.GetConnectionString(new EnvironmentsRepository(Configuration.GetAdminConnectionString()).GetEnvironmentConnectionData(environmentId)));

            // True only when the TM component is among the environment's active components.
            var result = componentsRepository.GetActiveComponentIds().Contains(Constants.TMComponentId);

            return result;
        }

        /// <summary>
        /// Answers whether the given TM database is older than the newest TM database component for
        /// the version last installed on the environment. Every failure is logged and rethrown to
        /// the caller.
        /// </summary>
        public bool DatabaseHasUpdate(Guid environmentId, string server, string database)
        {
            try
            {
                var environmentsRepository = new EnvironmentsRepository(Configuration.GetAdminConnectionString());
                var connectionData = environmentsRepository.GetEnvironmentConnectionData(environmentId);
                var connectionString = Configuration.GetConnectionString(connectionData);
                var instanceId = GetPlatformInstanceId(environmentId, server);

                // Get applicationVersion for corresponding environment
                var installationsRepository = new InstallationsRepository(connectionString);

                var latestInstall = installationsRepository.GetLastInstallation(Constants.HRPPlatformApplicationId, true);
                if (latestInstall == null)
                {
                    throw new HandledException("The last installation wasn't succesfull on this environment!");
                }

                string newestVersion = string.Empty;

                // Asks the deploy service for the newest TM database component version within the
                // version of the last installation.
                UsingServiceClient.Do(new SELDANOR.Deploy.Soldavik.DeployServiceReference.DeployClient(), (SELDANOR.Deploy.Soldavik.DeployServiceReference.DeployClient client) =>
                {
                    // Get the latest version of the component from the Local /Remote deploy
                    newestVersion = client.GetNewestComponentVersion(Constants.TmDbComponentId, latestInstall.ApplicationVersionId);
                });

                if (string.IsNullOrWhiteSpace(newestVersion))
                {
                    throw new Exception("Cannot get newest version for component!");
                }

                // A clone of the environment's connection data is pointed at the given server and
                // database, so the version is read from that database itself.
                var updatedConnectionData = connectionData.Clone();
                updatedConnectionData.Database = database;
                updatedConnectionData.Instance = server;

                var currentTMVersion = string.Empty;

                if (updatedConnectionData.CanConnect())
                {
                    // An unreachable database leaves the version empty, and that is reported as an
                    // error below.
                    currentTMVersion = new DatabaseRepository(connectionString).GetDatabaseVersion(null, updatedConnectionData);
                }

                if (string.IsNullOrWhiteSpace(currentTMVersion))
                {
                    throw new Exception("Cannot get databaseVersion for " + server + "\\" + database);
                }

                Version remoteVersion;
                // Version compares each part as a number, so "1.2.9" is lower than "1.2.10" even
                // though it sorts higher as text. A string that does not parse leaves null.
                Version.TryParse(newestVersion, out remoteVersion);

                Version localVersion;
                Version.TryParse(currentTMVersion, out localVersion);

                // With a null remote version the comparison returns false, while a null local
                // version makes the operator throw ArgumentNullException, which the catch logs and
                // rethrows.
                return localVersion < remoteVersion;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                throw ex;
            }
        }
    }
}
