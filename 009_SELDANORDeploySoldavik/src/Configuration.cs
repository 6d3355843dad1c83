/*
 * Holds this program's settings in one static class. The static constructor reads most appSettings
 * once into paths, email, licensing and scheduler properties. Other properties read appSettings on
 * every access. Connection strings are built by replacing [INSTANCE], [DATABASE], [USERNAME] and
 * [PASSWORD] in templates. Admin connection data, client id and name, environment id and SQL
 * server IP live in a data.config JSON file next to the entry assembly. That file is loaded lazily
 * into the Data cache, and the public writers reset the cache so the next read reloads it. When
 * the client name is missing on load, it is fetched from the deploy web service and written back
 * first.
 */
using Newtonsoft.Json;
using SELDANOR.Common;
using SELDANOR.Data;
using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.Deploy.Soldavik.LicensingSlaveServiceReference;
using SELDANOR.Deploy.Soldavik.PlatformServicesServiceReference;
using SELDANOR.Deploy.Soldavik.SolsaVo.DL;
using SELDANOR.Logger;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Web;
using System;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace SELDANOR.Deploy.Soldavik
{
    public static class Configuration
    {
        /// <summary>
        /// Name of the config-file connection string used when GetConnectionString gets no
        /// ConnectionData.
        /// </summary>
        public const string AdminConnectionStringName = "AdminEntities";

        /// <summary>
        /// Built on the first DeployWebUrl read and then reused.
        /// </summary>
        private static string deployWebUrl = null;
        private const string configurationFileName = "data.config";
        public static string RelativeDatabasePackageFolder = "databasePackages";
        /// <summary>
        /// Result of the online probe; null until IsOnline is first read.
        /// </summary>
        private static bool? isOnline = null;
        /// <summary>
        /// Cache for the parsed data.config contents; SetAdminConnectionData and
        /// UpdateAdminConnectionData set it back to null after writing.
        /// </summary>
        private static ConfigurationData data = null;

        #region Properties

        #region Paths

        /// <summary>
        /// Taken from APP:workfolder, or the entry assembly's folder when that setting is blank;
        /// the other work folders are built from it.
        /// </summary>
        public static string WorkPath
        { get; private set; }

        public static string DownloadPath
        { get; private set; }

        public static bool StartInstallation
        { get; private set; }

        public static bool StartApplyConfiguration
        { get; private set; }

        public static Guid? DefaultApplicationId { get; private set; }

        /// <summary>
        /// Template holding the [INSTANCE], [DATABASE], [USERNAME] and [PASSWORD] placeholders;
        /// ConnectionHelper also fills it directly.
        /// </summary>
        public static string AdminConnectionStringTemplate
        {
            get
            {
                return ConfigurationManager.AppSettings["APP:ConnectionStringTemplate"];
            }
        }

        /// <summary>
        /// Used when includeDatabase is false, so only [INSTANCE], [USERNAME] and [PASSWORD] are
        /// replaced in it.
        /// </summary>
        public static string AdminConnectionStringInstanceTemplate
        {
            get
            {
                return ConfigurationManager.AppSettings["APP:ConnectionStringInstanceTemplate"];
            }
        }

        public static string DeployWebUrl
        {
            get
            {
                if (string.IsNullOrWhiteSpace(deployWebUrl))
                {
                    deployWebUrl = ConfigurationManager.AppSettings["WEB:Protocol"]
                        + ConfigurationManager.AppSettings["WEB:Host"];
                    var port = ConfigurationManager.AppSettings["WEB:Port"];
                    if (!string.IsNullOrWhiteSpace(port))
                    {
                        deployWebUrl += ":" + port;
                    }

                    deployWebUrl += "/";
                }

                return deployWebUrl;
            }
        }

        public static string WebServiceUrl
        {
            get
            {
                return ConfigurationManager.AppSettings["APP:WebServiceUrl"];
            }
        }

        public static bool SetIISOffline
        {
            get { return DataConverter.ToBoolean(ConfigurationManager.AppSettings["INSTALL:SetIISOffline"]); }
        }

        #endregion

        #region Reports email notification

        public static string ReportsFolder { get; private set; }

        public static bool IsEmailEnabled { get; private set; }

        public static string EmailAddresses { get; private set; }

        public static string EmailFrom { get; private set; }

        public static string EmailHost { get; private set; }

        public static int EmailPort { get; private set; }

        public static string EmailSubject { get; private set; }

        public static bool EmailUseSSL { get; private set; }

        public static string EmailUserName { get; private set; }

        public static string EmailPassword { get; private set; }

        public static bool UseOldDatabaseDeploy { get; private set; }

        #endregion

        #region Licensing Configuration

        public static string ApiServiceUrl
        {
            get { return ConfigurationManager.AppSettings["LICENSING:ApiUrl"]; }
        }

        public static string LicensingSecretKey
        {
            get { return ConfigurationManager.AppSettings["LICENSING:SecretKey"]; }
        }

        public static string ProjApplicationId
        {
            get { return ConfigurationManager.AppSettings["LICENSING:ProjApplicationId"]; }
        }

        public static string LicensingEmailAddresses { get; private set; }

        public static string LicensingEmailHour { get; private set; }

        public static string LicensingNewUsersFolder { get; private set; }

        public static string LicensingNewUsersFileName { get; private set; }

        public static string LicensingLocalDataFileName { get; private set; }

        #endregion

        #region APM

        public static bool EnableAPM
        {
            get { return DataConverter.ToBoolean(ConfigurationManager.AppSettings["APM:EnableAPM"]); }
        }
        #endregion

        #region Tutorial

        public static bool EnableVideoSync
        {
            get { return DataConverter.ToBoolean(ConfigurationManager.AppSettings["Tutorial:EnableVideoSync"]); }
        }

        #endregion

        public static string DownloadedScriptsFolder { get; private set; }

        public static string DatabasePackageFolder { get; private set; }

        public static string LicenseFolder { get; private set; }

        #region Scheduler configuration

        /// <summary>
        /// Set by the static constructor from Scheduler:DiscoverMinutes, with 30 supplied as the
        /// fallback.
        /// </summary>
        public static int SchedulerDiscoverMinutes { get; private set; }
        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Runs once before the first use of any member. Path.Combine throws on a null argument, so
        /// a missing APP:ReportsFolder or LICENSING:LicenseFilePath setting makes the class fail to
        /// initialize. A setting holding an absolute path is used as is instead of being placed
        /// under WorkPath.
        /// </summary>
        static Configuration()
        {
            WorkPath = ConfigurationManager.AppSettings["APP:workfolder"];
            if (string.IsNullOrWhiteSpace(WorkPath))
            {
                WorkPath = GetCurrentDirectoryPath();
            }
            DownloadPath = Path.Combine(WorkPath, "download");

            ReportsFolder = Path.Combine(WorkPath, ConfigurationManager.AppSettings["APP:ReportsFolder"]);

            DownloadedScriptsFolder = Path.Combine(WorkPath, "downloadedScripts");

            DatabasePackageFolder = Path.Combine(WorkPath, "databasePackages");

            LicenseFolder = Path.Combine(WorkPath, ConfigurationManager.AppSettings["LICENSING:LicenseFilePath"]);

            IsEmailEnabled = DataConverter.ToBoolean(ConfigurationManager.AppSettings["APP:IsEmailEnabled"]);
            EmailAddresses = ConfigurationManager.AppSettings["APP:Email:Addresses"];
            EmailFrom = ConfigurationManager.AppSettings["APP:Email:From"];
            EmailHost = ConfigurationManager.AppSettings["APP:Email:Host"];
            EmailPort = DataConverter.ToInt32(ConfigurationManager.AppSettings["APP:Email:Port"]);
            EmailSubject = ConfigurationManager.AppSettings["APP:Email:Subject"];
            EmailUseSSL = DataConverter.ToBoolean(ConfigurationManager.AppSettings["APP:Email:UseSSL"]);
            EmailUserName = ConfigurationManager.AppSettings["APP:Email:UserName"];
            EmailPassword = ConfigurationManager.AppSettings["APP:Email:Password"];
            StartInstallation = DataConverter.ToBoolean(ConfigurationManager.AppSettings["APP:StartInstall"]);
            StartApplyConfiguration = DataConverter.ToBoolean(ConfigurationManager.AppSettings["APP:StartApplyConfiguration"]);
            DefaultApplicationId = DataConverter.ToNullableGuid(ConfigurationManager.AppSettings["APP:DefaultApplicationId"]);
            UseOldDatabaseDeploy = DataConverter.ToBoolean(ConfigurationManager.AppSettings["APP:UseOldDatabaseDeploy"]);

            LicensingEmailAddresses = ConfigurationManager.AppSettings["APP:License:Email:Addresses"];
            LicensingEmailHour = ConfigurationManager.AppSettings["APP:License:Email:Hour"];
            LicensingNewUsersFolder = ConfigurationManager.AppSettings["LICENSING:NewUsersFilePath"];
            LicensingNewUsersFileName = ConfigurationManager.AppSettings["LICENSING:NewUsersFileName"];
            LicensingLocalDataFileName = ConfigurationManager.AppSettings["LICENSING:LocalDataFileName"];
            SchedulerDiscoverMinutes = DataConverter.ToInt32(ConfigurationManager.AppSettings["Scheduler:DiscoverMinutes"], 30);
        }
        #endregion

        #region Public methods

        /// <summary>
        /// With no ConnectionData the named config-file connection string is returned and
        /// includeDatabase is ignored. Otherwise a template is filled. For example,
        /// "Server=[INSTANCE];Database=[DATABASE]" with Instance "S1" and Database "D1" gives
        /// "Server=S1;Database=D1".
        /// </summary>
        public static string GetConnectionString(ConnectionData connectionData = null, bool includeDatabase = true, string connectionStringName = null)
        {
            if (connectionData == null)
            {
                return ConfigurationManager.ConnectionStrings[AdminConnectionStringName].ConnectionString;
            }

            var connectionString = includeDatabase ? AdminConnectionStringTemplate : AdminConnectionStringInstanceTemplate;

            // String.Replace changes every occurrence; a null value removes the placeholder
            // instead of inserting text.
            connectionString = connectionString.Replace("[INSTANCE]", connectionData.Instance);

            if (includeDatabase)
            {
                connectionString = connectionString.Replace("[DATABASE]", connectionData.Database);
            }

            connectionString = connectionString.Replace("[USERNAME]", connectionData.Username);
            connectionString = connectionString.Replace("[PASSWORD]", connectionData.Password);

            return connectionString;
        }

        /// <summary>
        /// Same placeholder filling against the PM template; connectionData must not be null
        /// because no default is taken here.
        /// </summary>
        public static string GetPMConnectionString(ConnectionData connectionData)
        {
            var connectionString = ConfigurationManager.AppSettings["APP:PMConnectionStringTemplate"];

            connectionString = connectionString.Replace("[INSTANCE]", connectionData.Instance);
            connectionString = connectionString.Replace("[DATABASE]", connectionData.Database);
            connectionString = connectionString.Replace("[USERNAME]", connectionData.Username);
            connectionString = connectionString.Replace("[PASSWORD]", connectionData.Password);

            return connectionString;
        }

        /// <summary>
        /// Same placeholder filling against the SolsaVo template, with the same non-null
        /// requirement.
        /// </summary>
        public static string GetSolsaVoConnectionString(ConnectionData connectionData)
        {
            var connectionString = ConfigurationManager.AppSettings["APP:SolsaVoConnectionStringTemplate"];

            connectionString = connectionString.Replace("[INSTANCE]", connectionData.Instance);
            connectionString = connectionString.Replace("[DATABASE]", connectionData.Database);
            connectionString = connectionString.Replace("[USERNAME]", connectionData.Username);
            connectionString = connectionString.Replace("[PASSWORD]", connectionData.Password);

            return connectionString;
        }

        /// <summary>
        /// data.config and the default WorkPath are both resolved from this folder.
        /// </summary>
        public static string GetCurrentDirectoryPath()
        {
            return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        }

        /// <summary>
        /// Sets admin connection to be used by setup process.
        /// </summary>
        /// <param name="connectionData">Connection data to admin instance.</param>
        public static void SetAdminConnectionData(ConnectionData connectionData, ConnectionData logConnectionData, Guid clientId, bool sync)
        {
            if (connectionData == null)
            {
                throw new ArgumentNullException("connectionData");
            }

            // The old file is removed before the web-service call, so if GetClientName throws, no
            // data.config remains.
            var fileFullName = Path.Combine(GetCurrentDirectoryPath(), configurationFileName);

            if (File.Exists(fileFullName))
            {
                File.Delete(fileFullName);
            }
            string clientName = string.Empty;
            UsingServiceClient.Do(new DeployWebServiceClient(),
                delegate (DeployWebServiceClient client)
                {
                    clientName = client.GetClientName(clientId);
                });

            // EnvironmentId, HasPlatform, SSSIntervalMinutes and SQLServerIP get fixed starting
            // values. A null client name is stored as empty, which makes the next load fetch the
            // name again.
            var configData = JsonConvert.SerializeObject(new ConfigurationData
            {
                ConnectionData = connectionData,
                LogConnectionData = logConnectionData,
                Sync = sync,
                ClientId = clientId,
                ClientName = clientName ?? string.Empty,
                EnvironmentId = Guid.Empty,
                HasPlatform = true,
                SSSIntervalMinutes = 30,
                SQLServerIP = "localhost"
            });

            File.WriteAllText(fileFullName, configData.PrettyPrintJson());

            // Clears the cache so the next Data read parses the file just written.
            data = null;
        }

        /// <summary>
        /// Rewrites data.config from the current Data values, replacing only the environment id and
        /// SQL server IP when they are given. HasPlatform and SSSIntervalMinutes are reset to fixed
        /// values whatever the file held. The IP falls back from the argument to the stored value
        /// to "localhost".
        /// </summary>
        public static void UpdateAdminConnectionData(Guid? environmentId, string sqlServerIp = null)
        {
            var fileFullName = Path.Combine(GetCurrentDirectoryPath(), configurationFileName);

            // Reading Data loads the file if it is not cached and throws HandledException when the
            // file is missing or unreadable.
            var configData = JsonConvert.SerializeObject(new ConfigurationData
            {
                ConnectionData = Data.ConnectionData,
                LogConnectionData = Data.LogConnectionData,
                Sync = Data.Sync,
                ClientId = Data.ClientId,
                ClientName = Data.ClientName,
                EnvironmentId = environmentId ?? Data.EnvironmentId,
                HasPlatform = true,
                SSSIntervalMinutes = 30,
                SQLServerIP = sqlServerIp ?? Data.SQLServerIP ?? "localhost"
            });
            File.WriteAllText(fileFullName, configData.PrettyPrintJson());

            data = null;
        }

        /// <summary>
        /// Writes the given object back with the fetched name; GetConfigurationData rereads the
        /// file right after calling this.
        /// </summary>
        private static void SetClientName(ConfigurationData data, string clientName)
        {
            var fileFullName = Path.Combine(GetCurrentDirectoryPath(), configurationFileName);

            data.ClientName = clientName;
            var configData = JsonConvert.SerializeObject(data);

            File.WriteAllText(fileFullName, configData.PrettyPrintJson());

            data = null;
        }

        /// <summary>
        /// Reads data.config afresh on every call rather than using the Data cache, so file errors
        /// surface here as HandledException.
        /// </summary>
        public static string GetAdminConnectionString()
        {
            var configData = GetConfigurationData();
            if (configData == null)
            {
                return null;
            }

            return GetConnectionString(configData.ConnectionData);
        }

        /// <summary>
        /// The first read probes the web service and caches the result. Later reads return that
        /// value even if connectivity changes.
        /// </summary>
        public static bool? IsOnline
        {
            get
            {
                return isOnline ?? (isOnline = CheckIfIsOnline());
            }
        }

        /// <summary>
        /// Any exception from the call, whatever its kind, counts as offline.
        /// </summary>
        private static bool CheckIfIsOnline()
        {
            try
            {
                UsingServiceClient.Do(new DeployWebServiceClient(),
                    delegate(DeployWebServiceClient client)
                    {
                        client.CheckIsOnline();
                    });

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Loaded on first access; a failed load caches nothing, so the next access tries again.
        /// </summary>
        public static ConfigurationData Data
        {
            get
            {
                return data ?? (data = GetConfigurationData());
            }
        }

        /// <summary>
        /// Called by Data, GetAdminConnectionString and itself after saving a fetched client name.
        /// </summary>
        private static ConfigurationData GetConfigurationData()
        {
            var fileFullName = Path.Combine(GetCurrentDirectoryPath(), configurationFileName);
            if (!File.Exists(fileFullName))
            {
                throw new HandledException("Configuration file not found.");
            }

            var fileData = File.ReadAllText(fileFullName);
            if (string.IsNullOrWhiteSpace(fileData))
            {
                throw new HandledException("Configuration file is empty.");
            }

            try
            {
                // JSON text "null" deserializes to null, which is reported separately from an
                // empty file.
                var data = JsonConvert.DeserializeObject<ConfigurationData>(fileData);
                if (data == null)
                {
                    throw new HandledException("Configuration file exists, but it has not configuration defined.");
                }
                // A blank IP is replaced only in memory here, unless the client-name branch below
                // writes the object back.
                if (string.IsNullOrWhiteSpace(data.SQLServerIP))
                {
                    data.SQLServerIP = "localhost";
                }
                // A blank name is fetched by ClientId and saved, and then the file is parsed
                // again. The second pass finds the name and returns.
                if (string.IsNullOrWhiteSpace(data.ClientName))
                {
                    var clientName = string.Empty;
                    UsingServiceClient.Do(new DeployWebServiceClient(),
                        delegate (DeployWebServiceClient client)
                        {
                            clientName = client.GetClientName(data.ClientId);
                        });
                    // Throwing on a blank service answer stops the reread from recursing forever.
                    if (string.IsNullOrWhiteSpace(clientName))
                    {
                        throw new HandledException("Cannot get client name by id...");
                    }
                    SetClientName(data, clientName);
                    return GetConfigurationData();
                }

                return data;
            }
            catch (HandledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                throw new HandledException("Unable to read configuration file.");
            }
        }

        #endregion
    }
}
