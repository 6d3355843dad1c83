using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using SELDANOR.Automation.Sql;
using SELDANOR.Common;
using SELDANOR.Common.Extensions;
using SELDANOR.Data;
using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.Deploy.Soldavik.Realtime;
using SELDANOR.Deploy.Soldavik.SolsaVo.DL;
using SELDANOR.Deploy.Soldavik.DeployServiceReference;
using SELDANOR.Deploy.Soldavik.ProcessorStreamServiceReference;
using SELDANOR.FTP;
using SELDANOR.Logger;
using SELDANOR.Platform.Entities.Build;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Platform.Entities.Deployment.Initialization;
using SELDANOR.Platform.Entities.Deployment.Requests;
using SELDANOR.Platform.Entities.SSS;
using SELDANOR.Projects.DM;

namespace SELDANOR.Deploy.Soldavik
{
    /// <summary>
    /// One shared object is exposed through Instance, but the public constructor still allows more
    /// instances. Because isUpdating is static, all instances share the same update flag either
    /// way.
    /// </summary>
    public class DatabaseManager
    {
        #region Fields

        /// <summary>
        /// Created on the first read of Instance and reused after that.
        /// </summary>
        private static DatabaseManager instance;
        /// <summary>
        /// True while UpdateDatabases is running, and other UpdateDatabases calls wait on it. It is
        /// set back to false on every exit path: the early return, normal completion and both catch
        /// blocks.
        /// </summary>
        private static volatile bool isUpdating;
        private static readonly object updateLock = new object();

        #endregion

        #region Props

        public static DatabaseManager Instance
        {
            get
            {
                // The null-coalescing assignment builds the object on the first read and returns
                // the stored one on every later read.
                return instance ?? (instance = new DatabaseManager());
            }
        }

        #endregion

        public DatabaseManager()
        {
        }

        #region Methods

        /// <summary>
        /// Builds a new admin database named by connectionData.Database and reports each step
        /// through DatabaseValidationHub instead of returning a result. With useInitialData false,
        /// it stops after the restore. With true, it also restores the model databases, registers
        /// the admin data and starts the database update. A HandledException is sent to the hub as
        /// a handled message and logged at debug level; any other exception is sent as an error and
        /// logged as one.
        /// </summary>
        public void UpdateDatabases(ConnectionData connectionData, bool useInitialData)
        {
            try
            {
                // Waits in two-second steps until the running update clears the flag.
                while (true)
                {
                    lock (updateLock)
                    {
                        if (!isUpdating)
                        {
                            isUpdating = true;
                            break;
                        }
                    }
                    System.Threading.Thread.Sleep(2000);
                }

                isUpdating = true;

                // This check runs after the flag is set, so its exception still passes through the
                // catch and the flag is cleared at the end.
                if (connectionData == null)
                {
                    throw new ArgumentNullException("connectionData");
                }

                // If a connection to the target database already succeeds, the database exists, so
                // the run stops with a handled message instead of restoring over it.
                if (connectionData.CanConnect())
                {
                    throw new HandledException("{0} database already exists.", connectionData.Database);
                }

                InitialData initialData = null;

                DatabaseValidationHub.Instance.SendMessage("Loading initial data for " + connectionData.Database + "...", LogEntryTypes.Info);
                // The delegate assigns into the captured local. If the service returns nothing,
                // initialData stays null and the next check turns that into a handled error.
                Web.UsingServiceClient.Do<DeployClient>(new DeployClient(), delegate(DeployClient client)
                {
                    initialData = client.GetInitialData();
                });

                if (initialData == null)
                {
                    throw new HandledException("Unable to get initial data from deploy web service.");
                }

                if (initialData.MasterStage == null)
                {
                    throw new HandledException("Master stage not set in initialdata.");
                }

                // The admin database is restored from the master stage's backup named after the
                // target database. For example, a target named Admin is restored from
                // Databases/Admin.bak.
                if (!RestoreDatabaseFromBackup(connectionData, initialData.MasterStage.Name, connectionData.Database))
                {
                    // A failed restore ends the run quietly with an Info message and no exception,
                    // so neither catch block logs it.
                    isUpdating = false;
                    DatabaseValidationHub.Instance.SendMessage("Could not restore " + connectionData.Database + ". Aborting.", LogEntryTypes.Info);
                    return;
                }

                if (useInitialData)
                {
                    // DOWNLOAD MODEL DATABASES
                    if (!DownloadDatabaseModels(connectionData, initialData))
                    {
                        // DownloadDatabaseModels returns false when any of its restores returned
                        // false. A backup that cannot be downloaded throws instead, and that
                        // exception reaches the catch blocks here.
                        throw new HandledException("Did not restore model databases.");
                    }

                    // InitializeAdminData catches its own exceptions and returns Guid.Empty. That
                    // empty id is the only failure signal available at this point.
                    Guid applContainerInstallationId = InitializeAdminData(connectionData, initialData);

                    if (applContainerInstallationId == Guid.Empty)
                    {
                        throw new HandledException("Initialization failed.");
                    }

                    DatabaseValidationHub.Instance.SendMessage("Updating databases...", LogEntryTypes.Info);

                    // The install request targets the platform application on the new admin
                    // database, using the container id just registered.
                    var appRequest = new ApplicationInstallRequest(connectionData, 0, applContainerInstallationId, Constants.HRPPlatformApplicationId, null);

                    // The version is looked up for the master stage and the configured client id.
                    // A null result stops the run before anything is queued.
                    var appVersion = new DeployServiceConsumer().GetApplicationVersion(appRequest.ApplicationId, initialData.MasterStage.Id, null, null, Configuration.Data.ClientId);

                    if (appVersion == null)
                    {
                        throw new HandledException("Cannot get application version information!");
                    }

                    appRequest.ApplicationVersion = appVersion;
                    appRequest.ApplicationVersionId = appVersion.Id;

                    string connectionString = Configuration.GetConnectionString(appRequest.ConnectionData);

                    // Enqueues the installation in the new admin database and stores the returned
                    // id on the request. SetupDatabaseUpdate later reads that id through .Value.
                    appRequest.InstallationId = new InstallationsRepository(connectionString).EnqueueInstallation(appRequest.ApplicationId, appRequest.ApplicationVersionId.Value, appVersion.Name, appRequest.UserName);

                    // A second repository on the same connection string is the one handed to
                    // SetupDatabaseUpdate.
                    var installationsRepository = new InstallationsRepository(connectionString);

                    // Every component of database type in the new admin database is queued. This
                    // depends on InitializeAdminData having registered those components earlier;
                    // with no default applications, the list stays empty.
                    appRequest.ComponentsToInstall = new List<Platform.Entities.Deployment.Component>();
                    var compRepo = new ComponentsRepository(connectionString);
                    foreach (var agentComponent in compRepo.GetComponentsOfType(ComponentTypes.Database))
                    {
                        appRequest.ComponentsToInstall.Add(new Platform.Entities.Deployment.Component { Id = agentComponent.Id, Type = ComponentTypes.Database });
                    }

                    // Setup is called before InstallApplication, and both receive the same request
                    // and installation.
                    DeployEngine.Instance.SetupDatabaseUpdate(appRequest, appRequest.InstallationId.Value, installationsRepository);
                    // The result callback only sends the final success or error message to the
                    // hub.
                    DeployEngine.Instance.InstallApplication(appRequest, result =>
                    {
                        if (!result.IsSuccess)
                        {
                            DatabaseValidationHub.Instance.SendMessage("Finished with errors while updating databases.", LogEntryTypes.Info);
                        }
                        else
                        {
                            DatabaseValidationHub.Instance.SendMessage("Finished succesfully. Please press the 'Continue to Home' button to access the application.", LogEntryTypes.Info);
                        }
                    }, true);

                    DatabaseValidationHub.Instance.SendMessage("Please wait for the databases to update...", LogEntryTypes.Info);
                }

                // Cleared on the success path here, and again after the catch blocks.
                isUpdating = false;
            }
            catch (HandledException ex)
            {
                DatabaseValidationHub.Instance.SendMessage(ex.GetAllMessages(), LogEntryTypes.HandledException);
                Log.Debug(ex);
            }
            catch (Exception ex)
            {
                DatabaseValidationHub.Instance.SendMessage(ex.GetAllMessages(), LogEntryTypes.Error);
                Log.Error(ex);
            }

            // Reached after success, after an early error and after both catch paths, so a failed
            // run never leaves later callers polling.
            isUpdating = false;
        }

        /// <summary>
        /// Downloads databaseName.bak for a stage when no local copy exists, then asks the agent at
        /// the configured SQL Server IP to restore it into connectionData's instance. It returns
        /// the agent's answer. A backup path that is missing after the download step throws a
        /// HandledException instead of returning false.
        /// </summary>
        public bool RestoreDatabaseFromBackup(ConnectionData connectionData, string stageName, string databaseName)
        {
            DatabaseValidationHub.Instance.SendMessage("Downloading database backup for " + databaseName + "...", LogEntryTypes.Info);
            var ftpServer = new Platform.Entities.FTPServer();
            // The FTP host and credentials are fetched from the deploy web service on every call.
            Web.UsingServiceClient.Do<DeployClient>(new DeployClient(), delegate(DeployClient client)
            {
                ftpServer = client.GetFTPConnection();
            });
            Log.Error(string.Format("FTP server for database backup download: {0} {1}", ftpServer.Host, ftpServer.Username));

            var ftpClient = ClientFactory.GetClient(new FtpConnectionInfo(ftpServer.Host, ftpServer.Username, ftpServer.Password));

            // Backups are cached per stage under DatabasePackageFolder. For example, stage Main
            // and database PM.Model give DatabasePackageFolder\Main\PM.Model.bak; the folder is
            // created if it is absent.
            var databaseFolder = System.IO.Path.Combine(Configuration.DatabasePackageFolder, stageName);
            if (!Directory.Exists(databaseFolder))
                Directory.CreateDirectory(databaseFolder);

            var backupFilePath = System.IO.Path.Combine(databaseFolder, databaseName + ".bak");

            // A file already at that path is reused as it is. Delete it to force a new download.
            if (!File.Exists(backupFilePath))
            {
                var lastPercentSent = 0;
                // DownloadFile returns the local path it wrote, and that path replaces the
                // computed one. The remote path is relative to the FTP root.
                backupFilePath = ftpClient.DownloadFile("Databases/" + databaseName + ".bak", databaseFolder, percent =>
                {
                    Console.Write("\rProgress: {0}%", (int)percent);
                    // Progress reaches the hub only at whole multiples of ten, each one once. For
                    // example, 19.7 becomes 19 and is skipped; 20.3 becomes 20 and is sent; a
                    // later 20.9 becomes 20 and is skipped because lastPercentSent is already 20.
                    // A first callback at 0 is never sent, since lastPercentSent starts at 0.
                    var remainder = (int)percent % 10;
                    if (remainder == 0 && (int)percent != lastPercentSent)
                    {
                        DatabaseValidationHub.Instance.SendMessage(string.Format("{0}% done.", (int)percent), LogEntryTypes.Info);
                        lastPercentSent = (int)percent;
                    }
                });
            }

            // Catches both an empty path returned by the download and a path that does not exist
            // on disk.
            if (string.IsNullOrWhiteSpace(backupFilePath) || !File.Exists(backupFilePath))
            {
                throw new HandledException("Unable to download database backup for " + databaseName + ".");
            }

            DatabaseValidationHub.Instance.SendMessage("Successfully downloaded database backup for " + databaseName + ".", LogEntryTypes.Info);

            DatabaseValidationHub.Instance.SendMessage("Restoring database " + databaseName + ". It could take a few minutes.", LogEntryTypes.Info);

            var sqlServerIp = Configuration.Data.SQLServerIP;

            var success = false;
            // The agent client is built for the SQL Server IP and is given the local backup path
            // and the target database name. The delegate's assignment is the only thing that can
            // set success to true.
            Web.UsingServiceClient.Do<DeploySlaveServiceReference.DeploySlaveServiceClient>(AgentCommunicator.BuildAgentServiceConsumer(sqlServerIp), delegate(DeploySlaveServiceReference.DeploySlaveServiceClient client)
                                                                           {
                                                                               success = client.RestoreDatabase(connectionData, databaseName, backupFilePath);
                                                                           });

            // Only success is reported here; on false, the caller chooses what to say.
            if (success)
            {
                DatabaseValidationHub.Instance.SendMessage("Successfully restored database " + databaseName, LogEntryTypes.Info);
            }

            return success;
        }

        private void RestoreDatabaseFromDacPac(ConnectionData connectionData, Guid componentId, InitialData initialData)
        {
            DatabaseValidationHub.Instance.SendMessage("Downloading database package...", LogEntryTypes.Info);
            var databasePackagePath = DownloadDatabasePackage(componentId, initialData.MasterStage);

            if (string.IsNullOrWhiteSpace(databasePackagePath) || !File.Exists(databasePackagePath))
            {
                throw new HandledException("Unable to download database package.");
            }

            DatabaseValidationHub.Instance.SendMessage("Successfully downloaded database package.", LogEntryTypes.Info);

            DatabaseValidationHub.Instance.SendMessage("Initializing database. It could take a few minutes.", LogEntryTypes.Info);
            new DatabaseUpdater().UpdateDatabase(databasePackagePath, connectionData, progress =>
            {
                Log.Info(progress.Message);
            });

            DatabaseValidationHub.Instance.SendMessage("Successfully initialized database " + connectionData.Database, LogEntryTypes.Info);
        }

        /// <summary>
        /// Restores PM.Model and Sal.Model only when the admin database has no Model company
        /// database with that name. It also restores the database named by the
        /// BugetareApplicationDatabaseName profile setting, when that setting is not blank. Results
        /// are combined with &amp;=, so every restore is still attempted and one false makes the
        /// result false; for example, true, false, true gives false.
        /// </summary>
        private bool DownloadDatabaseModels(ConnectionData connectionData, InitialData initialData)
        {
            var connectionString = Configuration.GetConnectionString(connectionData);
            var compRepo = new CompaniesRepository(connectionString);

            bool success = true;
            // These lookups read the admin database that was just restored, so a backup that
            // already lists a model database skips that restore.
            if (compRepo.GetCompanyDatabase("Model", "PM.Model") == null)
            {
                success = RestoreDatabaseFromBackup(connectionData, initialData.MasterStage.Name, "PM.Model");
            }


            if (compRepo.GetCompanyDatabase("Model", "Sal.Model") == null)
            {
                success &= RestoreDatabaseFromBackup(connectionData, initialData.MasterStage.Name, "Sal.Model");
            }

            var profileSettingsRepo = new ProfileSettingsRepository(connectionString);

            // The key is looked up exactly as it is written here.
            var budgetareModelDbName = profileSettingsRepo.GetProfileSettingValue("BugetareApplicationDatabaseName");
            if (!string.IsNullOrWhiteSpace(budgetareModelDbName))
            {
                success &= RestoreDatabaseFromBackup(connectionData, initialData.MasterStage.Name, budgetareModelDbName);
            }

            return success;
        }

        /// <summary>
        /// Registers this machine, the admin and log SQL instances, a release environment and the
        /// default applications' components in the admin database. It then adds default users,
        /// writes profile settings and initialises the model company. Either argument may be null:
        /// initial data is then fetched from the deploy service, and connection data is taken from
        /// configuration. Returns the application container id, or Guid.Empty after logging and
        /// reporting any exception.
        /// </summary>
        public Guid InitializeAdminData(ConnectionData connectionData = null, InitialData initialData = null)
        {
            try
            {
                #region Load current InitialData

                if (initialData == null)
                {
                    DatabaseValidationHub.Instance.SendMessage("Loading initial data..", LogEntryTypes.Info);
                    Web.UsingServiceClient.Do<DeployClient>(new DeployClient(), delegate(DeployClient client)
                    {
                        initialData = client.GetInitialData();
                    });
                }

                if (initialData == null)
                {
                    throw new HandledException("Unable to get initial data.");
                }

                Log.InfoSerialized("initialdata: {0}", initialData);

                var connectionString = string.Empty;
                if (connectionData == null)
                {
                    // The connection string is built from the configured object itself, while
                    // connectionData becomes its Clone(). Later code reads instance and database
                    // from connectionData.
                    connectionData = Configuration.Data.ConnectionData.Clone();
                    connectionString = Configuration.GetConnectionString(Configuration.Data.ConnectionData);
                }
                else
                {
                    connectionString = Configuration.GetConnectionString(connectionData);
                }

                if (string.IsNullOrWhiteSpace(connectionString))
                {
                    throw new HandledException("Cannot generate connection string for initialization.");
                }
                #endregion

                #region Save current initialization settings to database
                DatabaseValidationHub.Instance.SendMessage("Saving data..", LogEntryTypes.Info);
                // An empty result stops initialisation, because this IP is needed for server
                // registration, AllowedIPs and both service URLs.
                var localIPAddress = Security.Networking.GetLocalIPAddress(true);

                if (string.IsNullOrWhiteSpace(localIPAddress))
                {
                    throw new HandledException("Unable to get local machine IP.");
                }

                InfrastructureRepository icar = new InfrastructureRepository(connectionString);
                // Registers this machine by name and IP. The returned id links the release
                // environment to this server.
                int serverId = icar.RegisterServer(System.Environment.MachineName, localIPAddress);


                DatabaseValidationHub.Instance.SendMessage("Registered Soldavik server with IP " + localIPAddress, LogEntryTypes.Info);

                string machineName = null;
                // Resolves the instance's host through SERVERPROPERTY and DNS, and receives the
                // host name through the out parameter so it can be stored with the SQL instance.
                var sqlServerIp = GetSqlServerIp(connectionData, out machineName);
                if (string.IsNullOrWhiteSpace(sqlServerIp))
                {
                    throw new HandledException("Unable to get sql server ip for instance " + connectionData.Instance);
                }

                Guid generatedAdminConnectionId = Guid.Empty;
                int generatedAdminSQLInstanceId = 0;
                // RegisterSqlInstance returns an id and also fills the generated instance id and
                // connection id through its ref arguments. The admin values feed the release
                // environment and the SAASDatabaseInstanceId setting.
                int adminSqlInstanceId = icar.RegisterSqlInstance(connectionData, sqlServerIp, machineName, out generatedAdminSQLInstanceId, out generatedAdminConnectionId);
                // By default, the log database is treated as living on the admin instance and
                // reuses the admin ids.
                int logSqlInstanceId = adminSqlInstanceId;
                int generatedLogSQLInstanceId = generatedAdminSQLInstanceId;
                Guid generatedLogConnectionId = generatedAdminConnectionId;
                // A second SQL instance is registered only when LogConnectionData names a
                // different instance string.
                if (connectionData.Instance != Configuration.Data.LogConnectionData.Instance)
                {
                    // machineName is overwritten with the log server's name. Nothing reads it
                    // after this point.
                    var logSqlServerIp = GetSqlServerIp(Configuration.Data.LogConnectionData, out machineName);
                    logSqlInstanceId = icar.RegisterSqlInstance(Configuration.Data.LogConnectionData, logSqlServerIp, machineName, out generatedLogSQLInstanceId, out generatedLogConnectionId);
                }

                // This is checked only after the server and SQL instances have been registered.
                if (initialData.MasterStage == null)
                {
                    throw new HandledException("No master stage is defined in initial data.");
                }

                Guid generatedApplId = Guid.Empty;
                Guid generatedLocalAgent = Guid.Empty;
                Guid generatedLogDatabaseComp = Guid.Empty;
                // The environment name joins the client name and the stage name with a hyphen; for
                // example, ClientA and Prod give ClientA-Prod. The three ref Guids come back
                // holding the application id, the local agent and the log database component. The
                // returned value is the application container id, which later serves as
                // DEPLOY:EnvironmentId.
                Guid applicationContainerId = icar.RegisterReleaseEnvironment(Configuration.Data.ClientName + "-" + initialData.MasterStage.Name, connectionData.Database, Configuration.Data.LogConnectionData.Database,
                                                                     initialData.MasterStage.Id, initialData.MasterStage.Name, adminSqlInstanceId, generatedAdminSQLInstanceId,
                                                                     logSqlInstanceId, generatedLogSQLInstanceId, serverId, Configuration.Data.Sync, out generatedApplId, out generatedLocalAgent, out generatedLogDatabaseComp);

                var compRepo = new ComponentsRepository(connectionString);

                // A null or empty DefaultApplications list skips component registration entirely,
                // which leaves UpdateDatabases no database components to queue.
                if (initialData.DefaultApplications != null && initialData.DefaultApplications.Any())
                {
                    DatabaseValidationHub.Instance.SendMessage("Registering components...", LogEntryTypes.Info);

                    foreach (var application in initialData.DefaultApplications)
                    {
                        DatabaseValidationHub.Instance.SendMessage("Registering application " + application.Name, LogEntryTypes.Info);
                        // Each application is recorded as installed for the master stage, and its
                        // id links the components registered below.
                        var instAppId = new InstalledApplicationsRepository(connectionString).AddInstalledApplication(application, initialData.MasterStage.Id);
                        // All components are registered here, including the log database component
                        // that the loop below skips.
                        compRepo.RegisterComponents(application.Components);
                        if (application.Components != null && application.Components.Any())
                        {
                            foreach (var component in application.Components)
                            {
                                // When a logging database is updated it doesn't need to be registered as a component from Soldavik.
                                if (component.Id == Constants.LogDatabaseComponent)
                                    continue;


                                // Database components are linked to the local agent and all others
                                // to the application id. The admin database component takes the
                                // real database name as its DeployName, so the update targets the
                                // database that was just created.
                                if (component.Type == ComponentTypes.Database)
                                {
                                    if (component.Id == Constants.AdminDatabaseComponent)
                                    {
                                        component.DeployName = connectionData.Database;
                                    }
                                    compRepo.RegisterComponentToAgent(generatedLocalAgent, component);
                                }
                                else
                                {
                                    compRepo.RegisterComponentToAgent(generatedApplId, component);
                                }

                                // Links each component except the log database component to the
                                // installed application.
                                compRepo.RegisterInstalledApplicationComponent(component.Id, instAppId);
                            }
                        }
                    }
                }

                // Stores the container id and the SQL Server IP in configuration before the
                // default users and profile settings are written.
                Configuration.UpdateAdminConnectionData(applicationContainerId, sqlServerIp);

                DatabaseValidationHub.Instance.SendMessage("Configuration completed successfully.", LogEntryTypes.Info);
                #endregion

                #region Add Default users
                DatabaseValidationHub.Instance.SendMessage("Adding default users to sql instance: " + connectionData.Instance + "...", LogEntryTypes.Info);
                // A failing procedure is logged inside CallProcedure and reported here, but
                // initialisation carries on.
                if (CallProcedure(connectionData, "AddDefaultUsers"))
                {
                    DatabaseValidationHub.Instance.SendMessage("Successfully added default users.", LogEntryTypes.Info);
                }
                else
                {
                    DatabaseValidationHub.Instance.SendMessage("Could not add default users.", LogEntryTypes.Info);
                }
                #endregion

                #region Fill ProfileSettings
                DatabaseValidationHub.Instance.SendMessage("Setting some default values in ProfileSettings...", LogEntryTypes.Info);

                var profileRepo = new ProfileSettingsRepository(connectionString);

                profileRepo.SetProfileSettingValue("BaseSQLInstance", connectionData.Instance);
                // Only the instance and database are filled in; [SQL.Username] and [SQL.Password]
                // stay in the stored value as names of other profile settings. For example,
                // instance SQL01 and database Admin give "data source=SQL01;initial
                // catalog=Admin;persist security info=True;user
                // id=[SQL.Username];password=[SQL.Password]".
                profileRepo.SetProfileSettingValue("HRP.Admin.ConnectionString", @"data source=[DBINSTANCE];initial catalog=[DATABASE];persist security info=True;user id=[USER];password=[PASSWORD]"
                                                  .Replace("[DBINSTANCE]", connectionData.Instance)
                                                  .Replace("[DATABASE]", connectionData.Database)
                                                  .Replace("[USER]", "[SQL.Username]")
                                                  .Replace("[PASSWORD]", "[SQL.Password]"));

                // Same pattern for logging: only the log instance is written in, while the
                // database, user and password stay as bracketed names of the Log4Net settings
                // written next.
                profileRepo.SetProfileSettingValue("Log4Net.ConnectionString", @"server=[DBINSTANCE]; uid=[USER]; pwd=[PASSWORD]; database=[DATABASE];Enlist=false"
                                                  .Replace("[DBINSTANCE]", Configuration.Data.LogConnectionData.Instance)
                                                  .Replace("[DATABASE]", "[Log4Net.Database]")
                                                  .Replace("[USER]", "[Log4Net.User]")
                                                  .Replace("[PASSWORD]", "[Log4Net.Password]"));
                // These values come from LogConnectionData, so the bracketed names above resolve
                // to the log database's own credentials.
                profileRepo.SetProfileSettingValue("Log4Net.Database", Configuration.Data.LogConnectionData.Database);
                profileRepo.SetProfileSettingValue("Log4Net.Password", Configuration.Data.LogConnectionData.Password);
                profileRepo.SetProfileSettingValue("Log4Net.User", Configuration.Data.LogConnectionData.Username);
                // The SQL credentials come from the configured connection data, not from the
                // connectionData argument.
                profileRepo.SetProfileSettingValue("SQL.Password", Configuration.Data.ConnectionData.Password);
                profileRepo.SetProfileSettingValue("SQL.Username", Configuration.Data.ConnectionData.Username);
                profileRepo.SetProfileSettingValue("SAASDatabaseName", connectionData.Database);
                profileRepo.SetProfileSettingValue("SAASDatabaseInstanceId", generatedAdminConnectionId.ToString());
                // AllowedIPs is set to this machine's address alone. The fixed Guid is passed as
                // the third argument.
                profileRepo.SetProfileSettingValue("AllowedIPs", localIPAddress.ToString(), Guid.Parse("f10a62a1-859d-460d-93af-4db2392e3cac"));
                profileRepo.SetProfileSettingValue("ClientId", Configuration.Data.ClientId.ToString());

                profileRepo.SetProfileSettingValue("DEPLOY:EnvironmentId", applicationContainerId.ToString());
                profileRepo.SetProfileSettingValue("DEPLOY:SoldavikUrl", "http://" + localIPAddress.ToString() + "/services/SELDANOR.Deploy.Soldavik.Services.DeployMasterService/");
                profileRepo.SetProfileSettingValue("DEPLOY:SoldavikLicensingUrl", "http://" + localIPAddress.ToString() + "/services/SELDANOR.Deploy.Soldavik.Services.LicensingService/");

                DatabaseValidationHub.Instance.SendMessage("Profile settings have been successfully modified.", LogEntryTypes.Info);
                #endregion

                // Always true here, because a null argument was replaced from configuration
                // earlier. The procedure's result is not checked.
                if (connectionData != null)
                {
                    DatabaseValidationHub.Instance.SendMessage("Initializing model company.", LogEntryTypes.Info);
                    CallProcedure(connectionData, "InitializeModelCompany");
                }

                DatabaseValidationHub.Instance.SendMessage("Configuration finished!", LogEntryTypes.Success);

                return applicationContainerId;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                DatabaseValidationHub.Instance.SendMessage(ex.GetAllMessages(), LogEntryTypes.Error);
            }

            // Reached only after an exception; UpdateDatabases treats Guid.Empty as failure.
            return Guid.Empty;
        }

        /// <summary>
        /// Asks SQL Server for SERVERPROPERTY('MachineName') over the given connection, resolves
        /// that name through DNS and returns the first IPv4 address. It returns null when DNS
        /// yields only IPv6 addresses. It throws a HandledException when the machine name is blank
        /// or DNS returns no addresses.
        /// </summary>
        public static string GetSqlServerIp(ConnectionData connectionData, out string machineName)
        {
            machineName = null;

            if (connectionData == null)
            {
                throw new ArgumentNullException("connectionData");
            }

            machineName = new SqlConnector(connectionData).RunQueryFirstValue("SELECT SERVERPROPERTY('MachineName')");
            if (string.IsNullOrWhiteSpace(machineName))
            {
                throw new HandledException("Unable to get Sql server machine name");
            }

            IPHostEntry host = Dns.GetHostEntry(machineName);
            if (host != null && host.AddressList != null && host.AddressList.Any())
            {
                return host.AddressList.Where(el => el.AddressFamily == AddressFamily.InterNetwork).Select(el => el.MapToIPv4().ToString()).FirstOrDefault();
            }

            throw new HandledException("Unable to get IP for machine name " + machineName);
        }

        private string DownloadDatabasePackage(Guid componentId, Platform.Entities.Build.Stage stage)
        {
            if (stage == null)
            {
                throw new ArgumentNullException("stage");
            }

            var destinationFolder = Path.Combine(Configuration.DatabasePackageFolder, stage.Name);

            Directory.CreateDirectory(destinationFolder);

            var destinationFile = Path.Combine(destinationFolder, componentId.ToString());

            Stream stream = null;
            Web.UsingServiceClient.Do<StreamServiceClient>(new StreamServiceClient(), delegate(StreamServiceClient client)
            {
                stream = client.GetDatabasePackageFileStream(componentId, stage.Id);
            });

            if (stream == null)
            {
                throw new HandledException("Unable to get database component stream from deploy web service.");
            }

            try
            {
                FileDownloader.DownloadFile(destinationFile, stream, 61440);
            }
            finally
            {
                stream.Dispose();
            }

            return destinationFile;
        }

        #endregion

        /// <summary>
        /// Runs a parameterless stored procedure on connectionData's database. Any exception
        /// becomes a logged false, so callers can continue past a failed step.
        /// </summary>
        private bool CallProcedure(ConnectionData connectionData, string procedureName)
        {
            if (connectionData == null)
            {
                Log.Error("ConnectionData is null!");
                return false;
            }

            try
            {
                new SqlConnector(connectionData)
                {
                    RunAsProcedure = true
                }.RunQuery(procedureName);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// With the platform flag set, companies come from the environment's admin database.
        /// Otherwise they come from the configured database through SocietatiRepository, and
        /// environmentId is ignored.
        /// </summary>
        public List<Platform.Entities.Deployment.Company> GetCompanies(Guid environmentId)
        {
            if (Configuration.Data.HasPlatform)
            {
                var environmentsRepository = new EnvironmentsRepository(Configuration.GetAdminConnectionString());
                var environmentConnectionData = environmentsRepository.GetEnvironmentConnectionData(environmentId, true);

                var companiesRepository = new CompaniesRepository(Configuration.GetConnectionString(environmentConnectionData));
                return companiesRepository.GetCompanies();
            }
            else
            {
                var companiesRepository = new SocietatiRepository(Configuration.GetConnectionString(Configuration.Data.ConnectionData));
                return companiesRepository.GetCompanies();
            }
        }

        /// <summary>
        /// Uses the same environment lookup as GetCompanies, but without the platform-flag branch.
        /// </summary>
        public List<Platform.Entities.Deployment.Company> GetDomains(Guid environmentId)
        {
            var environmentsRepository = new EnvironmentsRepository(Configuration.GetAdminConnectionString());
            var environmentConnectionData = environmentsRepository.GetEnvironmentConnectionData(environmentId, true);

            var companiesRepository = new CompaniesRepository(Configuration.GetConnectionString(environmentConnectionData));
            return companiesRepository.GetDomains();
        }

        /// <summary>
        /// Resolves the environment's admin database and returns the repository's GetCIFs list from
        /// it.
        /// </summary>
        public List<UserLicensesInvoiceDates> GetCIFs(Guid environmentId)
        {
            var environmentsRepository = new EnvironmentsRepository(Configuration.GetAdminConnectionString());
            var environmentConnectionData = environmentsRepository.GetEnvironmentConnectionData(environmentId, true);

            var companiesRepository = new CompaniesRepository(Configuration.GetConnectionString(environmentConnectionData));
            return companiesRepository.GetCIFs();
        }

        /// <summary>
        /// Looks the user up by id in the environment's admin database.
        /// </summary>
        public AdminUser GetUserById(Guid environmentId, Guid id)
        {
            var environmentsRepository = new EnvironmentsRepository(Configuration.GetAdminConnectionString());
            var environmentConnectionData = environmentsRepository.GetEnvironmentConnectionData(environmentId, true);

            var companiesRepository = new CompaniesRepository(Configuration.GetConnectionString(environmentConnectionData));
            return companiesRepository.GetUserById(id);
        }

        /// <summary>
        /// Returns one entry per distinct database name and instance used by a company. Each entry
        /// records whether the database exists on the environment's instance, its used size, and
        /// whether it is the admin, a People or a TM database. Returns null when the platform flag
        /// is off or the environment has no connection data, and throws when the instance's
        /// database list cannot be read.
        /// </summary>
        public List<CompanyDatabase> GetCompanyDatabases(Guid environmentId, Guid companyId, string sct_cod = null)
        {
            var result = new List<CompanyDatabase>();
            if (Configuration.Data.HasPlatform)
            {
                var environmentsRepository = new EnvironmentsRepository(Configuration.GetAdminConnectionString());
                var environmentConnectionData = environmentsRepository.GetEnvironmentConnectionData(environmentId, true);
                if (environmentConnectionData == null)
                {
                    return null;
                }

                var companiesRepository = new CompaniesRepository(Configuration.GetConnectionString(environmentConnectionData));

                var companyDatabases = companiesRepository.GetCompanyDatabases(companyId);

                // Only the environment's own instance is listed, so Exists and Size are matched
                // against that instance by name alone.
                var databasesOnInstance = GetDatabaseInfo(environmentConnectionData);

                if (databasesOnInstance == null)
                {
                    throw new HandledException("Cannot get list of databases...");
                }

                foreach (var companyDB in companyDatabases)
                {
                    // The instance id is looked up by instance name for each row, and it forms
                    // part of the duplicate check below.
                    var instanceId = companiesRepository.GetCompanyDatabaseInstanceId(companyDB.Instance.Name);
                    // A database counts as PM when any company application that uses the same
                    // database name is the People application or has it as its master. For
                    // example, two rows sharing DB1, one of them for People, both report IsPM. TM
                    // is decided the same way from the TM application id.
                    var isPMDatabase = companyDatabases.Where(el => el.DatabaseName == companyDB.DatabaseName).Any(el => el.CompanyApplication.ApplicationId == Constants.PeopleApplicationId || el.CompanyApplication.Application.MasterApplicationId == Constants.PeopleApplicationId);
                    var isTMDatabase = companyDatabases.Where(el => el.DatabaseName == companyDB.DatabaseName).Any(el => el.CompanyApplication.ApplicationId == Constants.TmApplicationId);

                    // Duplicates are found by case-insensitive name plus instance id, and the
                    // first row's Id is kept. For example, Db1 and DB1 on instance 3 produce one
                    // entry.
                    if (result.Any(el => el.Database.ToLower() == companyDB.DatabaseName.ToLower() && el.InstanceId == instanceId))
                    {
                        continue;
                    }

                    // Existence and size use case-sensitive name equality. Size falls back to 0
                    // when the database is not on the instance.
                    var exists = databasesOnInstance.Any(el => el.Database == companyDB.DatabaseName);
                    result.Add(new CompanyDatabase
                    {
                        Id = companyDB.Id,
                        InstanceId = instanceId,
                        Database = companyDB.DatabaseName,
                        Exists = exists,
                        Size = DataConverter.ToInt32(databasesOnInstance.FirstOrDefault(el => el.Database == companyDB.DatabaseName)?.Size ?? 0),
                        IsAdmin = (companyDB.DatabaseName == environmentConnectionData.Database),
                        IsPM = isPMDatabase,
                        IsTM = isTMDatabase
                    });
                }

                return result;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Treats sct_cod as a database name on the configured instance and returns a TM database
        /// description only when a connection to it succeeds. Returns null for blank input or a
        /// failed connection.
        /// </summary>
        public Database GetSocietateDatabase(string sct_cod)
        {
            if (string.IsNullOrWhiteSpace(sct_cod))
            {
                return null;
            }

            var ssConnectionData = Configuration.Data.ConnectionData.Clone();
            ssConnectionData.Database = sct_cod;
            if (ssConnectionData.CanConnect())
            {
                return new Database
                {
                    Name = sct_cod,
                    IsAdmin = false,
                    IsPM = false,
                    IsTM = true,
                    HasFileTable = false,
                    InstanceName = Configuration.Data.ConnectionData.Instance
                };
            }

            return null;
        }

        private float GetDatabaseSize(ConnectionData connectionData, bool exists = true)
        {
            if (!exists)
                return 0;

            float size = 1;
            new SqlConnector(connectionData) { RunAsProcedure = true }.RunQuery("sp_spaceused", reader =>
            {
                if (reader["database_name"].ToString().ToLower() == connectionData.Database.ToLower())
                {
                    string temp = reader["database_size"].ToString();
                    size = temp.Substring(0, temp.Length - 3).ToFloat();
                }
                return;
            });

            return size;
        }

        /// <summary>
        /// True when the name is a database on the environment's instance. Otherwise, true when it
        /// is registered as a database of the company with that name. False when the environment or
        /// the company cannot be found; throws when the instance's database list cannot be read.
        /// </summary>
        public bool DatabaseExists(Guid environmentId, string database, string companyName)
        {
            var environmentsRepository = new EnvironmentsRepository(Configuration.GetAdminConnectionString());
            var environmentConnectionData = environmentsRepository.GetEnvironmentConnectionData(environmentId, true);
            if (environmentConnectionData == null)
            {
                return false;
            }

            var databasesOnInstance = GetDatabaseInfo(environmentConnectionData);

            if (databasesOnInstance == null)
            {
                throw new HandledException("Cannot get list of databases...");
            }

            if (databasesOnInstance.Any(el => el.Database == database))
            {
                return true;
            }

            var companiesRepository = new CompaniesRepository(Configuration.GetConnectionString(environmentConnectionData));
            // The company is matched by exact name through the repository's DataContext, and the
            // first match wins.
            var company = companiesRepository.DataContext.Companies.FirstOrDefault(el => el.Name == companyName);
            if (company == null)
            {
                return false;
            }

            var companyDatabases = companiesRepository.GetCompanyDatabases(company.Id);

            return companyDatabases.FirstOrDefault(el => el.DatabaseName == database) != null;
        }

        /// <summary>
        /// Reads the SAAS SQL instance list from the environment's admin database.
        /// </summary>
        public List<Platform.Entities.Deployment.Company> GetSAASSQLInstances(Guid environmentId)
        {
            var environmentsRepository = new EnvironmentsRepository(Configuration.GetAdminConnectionString());
            var environmentConnectionData = environmentsRepository.GetEnvironmentConnectionData(environmentId, true);

            var databaseRepository = new DatabaseRepository(Configuration.GetConnectionString(environmentConnectionData));
            return databaseRepository.GetSAASSQLInstances();
        }

        /// <summary>
        /// True when any company other than companyId already has a database with this name in the
        /// environment's admin database, on any instance.
        /// </summary>
        public bool DatabaseIsTaken(Guid environmentId, string database, Guid companyId)
        {
            var environmentsRepository = new EnvironmentsRepository(Configuration.GetAdminConnectionString());
            var environmentConnectionData = environmentsRepository.GetEnvironmentConnectionData(environmentId, true);

            var companiesRepository = new CompaniesRepository(Configuration.GetConnectionString(environmentConnectionData));
            return companiesRepository.DataContext.CompanyDatabases.Where(el => el.DatabaseName == database && el.CompanyApplication.CompanyId != companyId).Select(el => el.CompanyApplication.Company).Distinct().ToList().Any();
        }

        /// <summary>
        /// Lists every database on the environment's SQL instance and stamps each one with the
        /// environment's instance id, Exists = true, and IsAdmin when its name equals the admin
        /// database. Returns null when the environment is unknown or the database list cannot be
        /// read.
        /// </summary>
        public List<CompanyDatabase> GetDatabases(Guid environmentId)
        {
            var environmentsRepository = new EnvironmentsRepository(Configuration.GetAdminConnectionString());
            var environmentConnectionData = environmentsRepository.GetEnvironmentConnectionData(environmentId, true);
            if (environmentConnectionData == null)
            {
                return null;
            }

            var adminConnectionData = environmentConnectionData.Clone();
            var result = new List<CompanyDatabase>();
            // A separate repository looks up the environment's SQL instance, and its Id is read
            // directly from the result.
            int instanceId = new EnvironmentsRepository(Configuration.GetAdminConnectionString()).GetSQLInstance(environmentId, true).Id;

            result = GetDatabaseInfo(adminConnectionData);

            if (result != null && result.Any())
            {
                // The Select lambda changes the objects already in result, and ToList makes it
                // run. The projected list is thrown away, so result still holds the changed items.
                result
                    .Select(el =>
                    {
                        el.InstanceId = instanceId;
                        el.Exists = true;
                        el.IsAdmin = (el.Database == environmentConnectionData.Database);
                        return el;
                    }).ToList();
            }

            return result;
        }

        /// <summary>
        /// Runs Content\GetUserDatabaseInfo.sql, read from beside the executing assembly, against
        /// master on the given instance. It reads DBName and UsedSpace into CompanyDatabase
        /// entries, with the size cut down to an int; for example, 123.9 gives 123. Any failure,
        /// including a missing script file, is logged and returns null, which callers turn into a
        /// HandledException.
        /// </summary>
        public List<CompanyDatabase> GetDatabaseInfo(ConnectionData connectionData)
        {
            var result = new List<CompanyDatabase>();
            string script = string.Empty;
            try
            {
                using (var scriptReader = new StreamReader(Path.Combine(new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName, @"Content\GetUserDatabaseInfo.sql")))
                {
                    script = scriptReader.ReadToEnd();
                }

                // The clone, not the caller's object, is switched to master, so the instance-wide
                // script runs there.
                ConnectionData clonedData = connectionData.Clone();
                clonedData.Database = "master";

                new SqlConnector(clonedData)
                    .RunQuery(script, data =>
                    {
                        if (data.HasRows)
                        {
                            var database = DataConverter.ToString(data["DBName"], "");
                            var size = data["UsedSpace"].ToFloat();

                            result.Add(new CompanyDatabase
                            {
                                Database = database,
                                Size = (int)size
                            });
                        }
                    });

                return result;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Collects users from the listed databases using the embedded Content/GetUsers.sql
        /// resource, ordered by Email. databases is URL-decoded. On the platform path it is split
        /// on commas, each database the environment's credentials can connect to is queried, and
        /// users are deduplicated by Id across databases. companyId is not read.
        /// </summary>
        public List<AdminUser> GetUsersToKeep(Guid environmentId, Guid companyId, string databases)
        {
            var query = AssemblyHelper.GetAssemblyResourceContent("Content/GetUsers.sql");
            var result = new List<AdminUser>();
            if (Configuration.Data.HasPlatform)
            {
                var environmentsRepository = new EnvironmentsRepository(Configuration.GetAdminConnectionString());
                var environmentConnectionData = environmentsRepository.GetEnvironmentConnectionData(environmentId, true);
                if (environmentConnectionData == null)
                {
                    throw new HandledException("Unable to get environment connection string to administration database.");
                }

                foreach (var database in WebUtility.UrlDecode(databases).Split(','))
                {
                    // The same connection data object is reused, with its Database changed on
                    // every pass.
                    environmentConnectionData.Database = database;

                    if (environmentConnectionData.CanConnect())
                    {
                        var connector = new SqlConnector(environmentConnectionData);
                        connector.RunQuery(query, reader =>
                        {

                            // The column set decides how a row is read: a PRS_GUID column in any
                            // letter case means the PRS_EMAIL, PRS_GUID and PRS_NAME columns,
                            // otherwise Id and Name. Email falls back to the name when PRS_EMAIL
                            // is null.
                            if (Enumerable.Range(0, reader.FieldCount).Any(i => string.Equals(reader.GetName(i), "PRS_GUID", StringComparison.OrdinalIgnoreCase)))
                            {
                                var email = DataConverter.ToString(reader["PRS_EMAIL"]);
                                var userId = DataConverter.ToGuid(reader["PRS_GUID"]);
                                var name = DataConverter.ToString(reader["PRS_NAME"], "");

                                if (!result.Any(el => el.Id == userId))
                                {
                                    result.Add(new AdminUser
                                    {
                                        Id = userId,
                                        Email = email ?? name,
                                        Name = name
                                    });
                                }
                            }
                            else
                            {
                                //SSS users
                                var userId = DataConverter.ToGuid(reader["Id"]);
                                var name = DataConverter.ToString(reader["Name"], "");

                                if (!result.Any(el => el.Id == userId))
                                {
                                    result.Add(new AdminUser
                                    {
                                        Id = userId,
                                        Email = name,
                                        Name = name
                                    });
                                }
                            }
                        });
                    }
                }
            }
            else
            {
                // Without the platform, databases holds one database name, not a list. Rows are
                // added without deduplication and must carry the PRS_ columns.
                var database = WebUtility.UrlDecode(databases);
                var ssConnectionData = Configuration.Data.ConnectionData.Clone();
                ssConnectionData.Database = database;
                var connector = new SqlConnector(ssConnectionData);
                connector.RunQuery(query, reader =>
                {
                    var email = DataConverter.ToString(reader["PRS_EMAIL"]);
                    var userId = DataConverter.ToGuid(reader["PRS_GUID"]);
                    var name = DataConverter.ToString(reader["PRS_NAME"], "");

                    result.Add(new AdminUser
                    {
                        Id = userId,
                        Email = email ?? name,
                        Name = name
                    });
                });
            }

            return result.OrderBy(el => el.Email).ToList();
        }

        /// <summary>
        /// Returns the users who may log in to the given databases, ordered by Email. On the
        /// platform path, a stored procedure on the admin database receives companyId and the
        /// decoded database list. Otherwise the users come from the company database and are merged
        /// with the users that the repository built from GetSolsaVoConnectionString returns.
        /// Exceptions are logged and rethrown.
        /// </summary>
        public List<AdminUser> GetUsersToLogin(Guid environmentId, Guid companyId, string databases)
        {
            try
            {
                var result = new List<AdminUser>();
                if (Configuration.Data.HasPlatform)
                {
                    var environmentsRepository = new EnvironmentsRepository(Configuration.GetAdminConnectionString());
                    var environmentConnectionData = environmentsRepository.GetEnvironmentConnectionData(environmentId, true);
                    if (environmentConnectionData == null)
                    {
                        throw new HandledException("Unable to get environment connection string to administration database.");
                    }

                    var connector = new SqlConnector(environmentConnectionData);
                    connector.RunAsProcedure = true;

                    var dbs = WebUtility.UrlDecode(databases);
                    connector.RunQuery("GetUserWithAccessToAtLeastOneApplication", reader =>
                    {
                        var adminUsr = new AdminUser()
                        {
                            Id = DataConverter.ToGuid(reader["Id"]),
                            Name = DataConverter.ToString(reader["Name"], ""),
                            Email = DataConverter.ToString(reader["Email"], "")
                        };
                        result.Add(adminUsr);
                    }, new List<SqlParameter>()
                       {
                           new SqlParameter("@companyId", companyId),
                           new SqlParameter("@databases", dbs)
                       });
                }
                else
                {
                    // Returns two result sets. The first holds active personnel with web access,
                    // who must also have an email when the TM.CONECTARE_EMAIL setting in
                    // APP_SETARI is 1. The second holds distinct operator logins with role OS, DRU
                    // or MRU that match a server login, compared case-insensitively.
                    string query = "\r\ndeclare @useEmail as bit \r\nset @useEmail = 0\r\n" +
                                   "if exists (select * from Solsavo.dbo.APP_SETARI where APS_NUME = 'TM.CONECTARE_EMAIL' and APS_VALOARE=1)\r\n\tset @useEmail = 1\r\n\r\n" +
                                   "select\r\ndistinct\r\n    p.PRS_EMAIL,\r\n    p.PRS_GUID, \r\n\tp.PRS_NUME + ' ' + p.PRS_PRENUME as PRS_NAME\r\n" +
                                   "from [dbo].[PERSONAL] p\r\nwhere\r\n" +
                                   "    p.PRS_ACCES_WEB = 1 and (@useEmail = 0 or (@useEmail = 1 and p.PRS_EMAIL is not null)) and p.PRA_ID is not null and p.PRS_ACTIV = 1\r\n\r\n" +
                                   "select\r\n    distinct USR_LOGIN\r\nfrom [dbo].[PONTAJ_OPERATORI] pop\r\n" +
                                   "inner join sys.syslogins sl on sl.loginname collate Latin1_General_CI_AS = pop.USR_LOGIN collate Latin1_General_CI_AS\r\n" +
                                   "where\r\n    ((PRS_ROL_TIP = 'OS' or PRS_ROL_TIP = 'DRU' or PRS_ROL_TIP = 'MRU') and USR_LOGIN is not null)";

                    
                    var database = WebUtility.UrlDecode(databases);
                    var ssConnectionData = Configuration.Data.ConnectionData.Clone();
                    ssConnectionData.Database = database;

                    var connector1 = new SqlConnector(ssConnectionData);
                    
                    connector1.RunQuery(query, reader =>
                    {
                        // The do-while handles the current row before calling Read, then drains
                        // the rest of the first result set, skipping any Guid already added.
                        do
                        {
                            var email = DataConverter.ToString(reader["PRS_EMAIL"], "");
                            var userGuid = DataConverter.ToGuid(reader["PRS_GUID"]);
                            var name = DataConverter.ToString(reader["PRS_NAME"], "");

                            if (!result.Any(el => el.Id == userGuid))
                            {
                                result.Add(new AdminUser
                                {
                                    Id = userGuid,
                                    Email = email,
                                    Name = name
                                });
                            }
                        }
                        while (reader.Read());

                        // Moves on to the operator logins. A login not already present as an Email
                        // gets a new random Id, with only Login set.
                        reader.NextResult();
                        while (reader.Read())
                        {
                            var usrLogin = DataConverter.ToString(reader["USR_LOGIN"], "");
                            if (!string.IsNullOrWhiteSpace(usrLogin) && !result.Any(el => el.Email == usrLogin))
                            {
                                result.Add(new AdminUser
                                {
                                    Id = Guid.NewGuid(),
                                    Email = null,
                                    Name = null,
                                    Login = usrLogin
                                });
                            }
                        }
                    });

                    // SSS
                    
                    string solsaVoConnStr = Configuration.GetSolsaVoConnectionString(Configuration.Data.ConnectionData);
                    
                    List<string> sqlLogins = new List<string>();
                    // Collects every server login name over the same connection, for the user
                    // lookup below.
                    connector1.RunQuery("select loginName from sys.syslogins", reader =>
                                                                               {
                                                                                   var login = DataConverter.ToString(reader["loginName"], "");
                                                                                   if (!string.IsNullOrWhiteSpace(login))
                                                                                   {
                                                                                       sqlLogins.Add(login);
                                                                                   }
                                                                               });

                    // Users are merged by Login: a match overwrites Email and Name on the existing
                    // entry, and anything else is appended. For example, login op1 from the
                    // operator set receives its email and name here.
                    var solsaVoRepo = new SocietatiRepository(solsaVoConnStr);
                    foreach (var user in solsaVoRepo.GetUsers(database, sqlLogins))
                    {
                        var usr = result.FirstOrDefault(el => el.Login == user.Login);
                        if (usr == null)
                        {
                            result.Add(user);
                        }
                        else
                        {
                            usr.Email = user.Email;
                            usr.Name = user.Name;
                        }
                    }
                }

                // Entries with a null Email sort first under the default string ordering.
                return result.OrderBy(el => el.Email).ToList();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                throw;
            }

        }

        /// <summary>
        /// Chooses the application for the component from its ApplicationId setting, or else from
        /// the fixed admin, People and TM component mappings. It then lists that application's
        /// databases marked for automatic update and returns the smallest Version, under its
        /// default ordering, as a string. Returns null for an unmapped component or an empty list.
        /// </summary>
        public string GetOldestDatabaseVersion(Guid componentId, ConnectionData connectionData)
        {
            var databaseRepo = new DatabaseRepository(Configuration.GetConnectionString(connectionData));
            List<CompanyDatabase> databases = new List<CompanyDatabase>();
            var settings = new DeployServiceConsumer().GetComponentSettings(componentId);
            // The ApplicationId setting is checked first, so it overrides the fixed component
            // mappings below.
            if (settings.ContainsKey("ApplicationId"))
            {
                databases = databaseRepo.GetDatabasesToAutomaticallyUpdate(DataConverter.ToGuid(settings["ApplicationId"]));
            }
            else if (componentId == Constants.AdminDatabaseComponent)
            {
                databases = databaseRepo.GetDatabasesToAutomaticallyUpdate(Constants.AdminApplicationId);
            }
            else if (componentId == Constants.PmDbComponentId)
            {
                databases = databaseRepo.GetDatabasesToAutomaticallyUpdate(Constants.PeopleApplicationId);
            }
            else if (componentId == Constants.TmDbComponentId)
            {
                databases = databaseRepo.GetDatabasesToAutomaticallyUpdate(Constants.TmApplicationId);
            }

            if (databases == null || databases.Count == 0)
            {
                return null;
            }

            return databases.Select(el => el.Version).OrderBy(el => new System.Version(el)).FirstOrDefault().ToString();
        }

        private bool CheckIfHostIsSftp(string host)
        {
            if (host.Contains("sftp"))
            {
                return true;
            }
            return false;
        }
    }
}
