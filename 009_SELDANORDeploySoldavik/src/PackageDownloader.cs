/*
 * Collects the files an application install needs into a local download folder and returns their
 * paths. DownloadPackage either unpacks a prebuilt offline archive, or pulls each non-database
 * component version from the file server named in the deploy package, reusing a local copy only
 * when its hash matches. Database components are not fetched per version; they are handed once to
 * DownloadScripts, which asks the deploy service which script versions lie between the oldest and
 * newest for the environment. The singleton holds per-call state (the current request and two
 * flags) that DownloadScripts reads, so calls are expected to run one at a time. With
 * createInstallPackage set, everything is written under one version folder, described in a JSON
 * file and archived into a single package.
 */
using SELDANOR.Common;
using SELDANOR.Common.Extensions;
using SELDANOR.Compression;
using SELDANOR.Data;
using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.Deploy.Soldavik.DeployServiceReference;
using SELDANOR.Deploy.Soldavik.Realtime;
using SELDANOR.FTP;
using SELDANOR.Logger;
using SELDANOR.Platform.Entities;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Platform.Entities.Deployment.Requests;
using SELDANOR.Security;
using SELDANOR.Web;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Component = SELDANOR.Platform.Entities.Deployment.Component;

namespace SELDANOR.Deploy.Soldavik
{
    public class PackageDownloader
    {
        #region Singleton
        private static PackageDownloader instance;

        public static PackageDownloader Instance
        {
            get
            {
                // The instance is created on first access and the same object is returned
                // afterwards, so the state fields below are shared by every caller.
                return instance == null ? instance = new PackageDownloader() : instance;
            }
        }

        /// <summary>
        /// Private so the only instance is the one handed out by Instance.
        /// </summary>
        private PackageDownloader()
        {}

        #endregion

        /// <summary>
        /// Set after the first database component triggers DownloadScripts, so later database
        /// components in the same DownloadPackage call do not fetch the scripts again; reset at the
        /// end of a completed call.
        /// </summary>
        private bool databasesDownloaded;
        /// <summary>
        /// True while DownloadScripts is in its download loop; a call that sees it set logs a
        /// message and returns without downloading anything.
        /// </summary>
        private bool downloadingScripts;
        /// <summary>
        /// Lets DownloadScripts fall back to the request's application version and stage when it
        /// has nothing better; every exit of DownloadPackage that returns clears it.
        /// </summary>
        private ApplicationInstallRequest currentInstallRequest;

        /// <summary>
        /// Downloads new version packages
        /// </summary>
        /// <param name="applicationInstallRequest"></param>
        public List<string> DownloadPackage(ApplicationInstallRequest applicationInstallRequest, SELDANOR.Platform.Entities.Deployment.DeployPackage deployPackage, bool createInstallPackage = false, bool getLatestInstallation = true)
        {
            currentInstallRequest = applicationInstallRequest;
            databasesDownloaded = false;
            string connectionString = string.Empty;
            // All downloads land under this root unless install package mode narrows it to a
            // per-version subfolder further down.
            string destinationDirectory = Configuration.DownloadPath;
            List<string> componentDownloadFilePaths = new List<string>();

            // If it's offline installation
            if (applicationInstallRequest != null && applicationInstallRequest.IsOffline && !createInstallPackage)
            {
                // Check if the provided prebuilt install package file exists
                if (string.IsNullOrWhiteSpace(applicationInstallRequest.OfflineInstallPackageFilePath))
                {
                    throw new HandledException("Please provide an install package filepath.");
                }

                if (!System.IO.File.Exists(applicationInstallRequest.OfflineInstallPackageFilePath))
                {
                    throw new HandledException("Install package at path " + applicationInstallRequest.OfflineInstallPackageFilePath + " could not be found.");
                }

                // Extract to a temporary directory
                var tmpDirectory = System.IO.Path.Combine(destinationDirectory, System.Guid.NewGuid().ToString());
                Log.Info("Extracting package...");
                Archiver.ExtractArchive(applicationInstallRequest.OfflineInstallPackageFilePath, tmpDirectory);
                Log.Info("Done.");

                componentDownloadFilePaths.Add(tmpDirectory);
                currentInstallRequest = null;
                return componentDownloadFilePaths;
            }

            InstallationsRepository installationsRepository = null;

            if (!createInstallPackage)
            {
                // In normal install mode the request must be non-null here, because its connection
                // data is read to build the repository used to record installation status.
                connectionString = Configuration.GetConnectionString(applicationInstallRequest.ConnectionData, true);
                installationsRepository = new InstallationsRepository(connectionString);
            }
           
            IFTPClient ftpClient;
            
            // Returns null rather than an empty list when the package has nothing to download, so
            // callers must check for null.
            if (deployPackage == null || deployPackage.Components == null || deployPackage.Components.Count == 0)
            {
                currentInstallRequest = null;
                return null;
            }
            
            if (deployPackage.FTPConnection == null)
            {
                currentInstallRequest = null;
                throw new HandledException("Please provide a valid FTP connection.");
            }

            // Only host, user name, password and the SSL flag come from the package; the client is
            // built once and reused for every component and for the database scripts.
            ftpClient = ClientFactory.GetClient(new FtpConnectionInfo(
                deployPackage.FTPConnection.Host,
                deployPackage.FTPConnection.Username,
                deployPackage.FTPConnection.Password,
                null,
                deployPackage.FTPConnection.EnableSsl,
                null,
                null));

            if (createInstallPackage)
            {
                // In install package mode every file goes below
                // DownloadPath\<ApplicationVersionId>, so the archive made at the end contains
                // only this version's files.
                destinationDirectory = System.IO.Path.Combine(destinationDirectory, deployPackage.ApplicationVersionId.ToString());
            }
            
            // Download each component
            Log.InfoSerialized("Components to download from FTP: {0}", deployPackage.Components);

            // If any components specified to install, then take those to install only
            if (applicationInstallRequest != null && applicationInstallRequest.ComponentsToInstall != null && applicationInstallRequest.ComponentsToInstall.Count > 0)
            {
                // The filter replaces the Components list on the caller's deploy package object,
                // so the caller sees the reduced list afterwards, and only the remaining database
                // ids are passed to DownloadScripts.
                var componentToInstallIds = applicationInstallRequest.ComponentsToInstall.Select(el => el.Id).ToList();
                deployPackage.Components = deployPackage.Components.Where(el => componentToInstallIds.Contains(el.Id)).ToList();
            }

            foreach (Component component in deployPackage.Components)
            {
                // Skip the no version components
                if (component.Versions == null || component.Versions.Count == 0)
                {
                    // A component with no versions is only logged, and for a database component
                    // each database in the request is reported through the hub and, outside install
                    // package mode, marked Finished
                    // at the component's current version, since there is nothing newer to run.
                    InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, "No versions returned for " + component.Name, InstallLogTypes.Normal, component.Id.ToString());

                    if (component.Type == ComponentTypes.Database && applicationInstallRequest != null && applicationInstallRequest.DatabasesToRun != null)
                    {
                        foreach (var database in applicationInstallRequest.DatabasesToRun)
                        {
                            ComponentInstallationItemHub.Instance.SendMessage(database.InstallationComponentItemId, 3, database.CompanyDatabaseId.ToString(), component.CurrentVersion);
                            installationsRepository?.UpdateComponentInstallationItem(database.InstallationComponentItemId, applicationInstallRequest.AgentComponentInstallationId, InstallationStatus.Finished, component.CurrentVersion);
                        }
                    }

                    continue;
                }

                // Database scripts are fetched by DownloadScripts for all database components at
                // once, so each database component skips the per-version loop below.
                if (component.Type == ComponentTypes.Database)
                {
                    if (!databasesDownloaded)
                    {
                        // The log callback tags every script message with the id of the first
                        // database component met, since the lambda captures that component.
                        DownloadScripts(applicationInstallRequest?.EnvironmentId ?? default(Guid), deployPackage.Components.Where(el => el.Type == ComponentTypes.Database).Select(el => el.Id).ToList(), getLatestInstallation, log =>
                        {
                            // Converts the log entry type to the install log type by matching enum
                            // member names; Enum.Parse throws if the name has no counterpart in
                            // InstallLogTypes.
                            InstallLogTypes installLogType = (InstallLogTypes)Enum.Parse(typeof(InstallLogTypes), Enum.GetName(typeof(LogEntryTypes), log.Type));
                            InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, log.Message, installLogType, component.Id.ToString());
                        }, ftpClient);
                        databasesDownloaded = true;
                    }

                    continue;
                }

                InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, "Downloading " + component.Name, InstallLogTypes.Normal, component.Id.ToString());

                foreach (var version in component.Versions)
                {
                    string versionFileName;

                    if (component.Type == ComponentTypes.Database)
                    {
                        versionFileName = version.Version.ToString() + ".sql";
                    }
                    else
                    {
                        versionFileName = version.Version.ToString() + ".zip";
                    }

                    // Download to a temporary folder to get the file size
                    var componentDownloadPath = System.IO.Path.Combine(destinationDirectory, component.Id.ToString());
                    if (!Directory.Exists(componentDownloadPath))
                    {
                        Directory.CreateDirectory(componentDownloadPath);
                    }

                    // First download the complete dml
                    if (component.Type == ComponentTypes.Database && version == component.Versions.Last() && Configuration.UseOldDatabaseDeploy)
                    {
                        var completeDMLFilePath = DownloadCompleteDML(ftpClient, component, version, componentDownloadPath);

                        // Keep the cdml file path and pass back to the caller later
                        componentDownloadFilePaths.Add(completeDMLFilePath);
                    }

                    var alreadyDownloadedFilePath = System.IO.Path.Combine(componentDownloadPath, versionFileName);
                    
                    // Check if the file already exists before downloading
                    if (System.IO.File.Exists(alreadyDownloadedFilePath))
                    {
                        // The flag ends up false, and the local file is reused, only when the
                        // version has a non-blank PackageHash that equals the SHA-256 string of
                        // the local file; a blank hash, a failed hash or a mismatch leaves it true
                        // and the file is downloaded again.
                        bool skipLocalComponentDownload = false; // false if not checking

                        // Check whether a file hash exists & compare the file hash to ensure the files are fresh. If it's new or error, then don't skip.
                        // If no hash specified, consider installing new file
                        if (!string.IsNullOrWhiteSpace(version.PackageHash))
                        {
                            var fileHash = GetFileHash(alreadyDownloadedFilePath);

                            // The comparison is an exact, case-sensitive string match, so the hash
                            // format from the server must match what HashService returns.
                            if (string.IsNullOrWhiteSpace(fileHash) || !version.PackageHash.Equals(fileHash))
                            {
                                skipLocalComponentDownload = true;
                            }
                        }
                        else
                        {
                            skipLocalComponentDownload = true;
                        }

                        if (!skipLocalComponentDownload)
                        {
                            componentDownloadFilePaths.Add(alreadyDownloadedFilePath);

                            InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, string.Format("Component {0} version {1} already exists. No need to download.", component.Name, version.Version), InstallLogTypes.Normal, component.Id.ToString());
                            continue;
                        }
                    }
                    
                    // The remote path is SourceRelativePath\Branch\<version>.zip with blank parts
                    // left out; for SourceRelativePath "api", Branch "main" and version 3.0 it
                    // becomes api\main\3.0.zip.
                    var relativeFilePath = versionFileName;
                    if (!string.IsNullOrWhiteSpace(version.Branch))
                    {
                        relativeFilePath = Path.Combine(version.Branch, relativeFilePath);
                    }
                    if (!string.IsNullOrWhiteSpace(component.SourceRelativePath))
                    {
                        relativeFilePath = Path.Combine(component.SourceRelativePath, relativeFilePath);
                    }

                    Log.Info("Download relativeFilePath: " + relativeFilePath + " to destinationDirectory: " + componentDownloadPath);
                    
                    // DownloadFile returns the local path of the saved file, and that path is what
                    // the caller receives; the carriage return keeps the progress percentage on
                    // one console line.
                    var filePath = ftpClient.DownloadFile(relativeFilePath, componentDownloadPath, percent =>
                    {
                        Console.Write("\rProgress: {0}%", (int)percent);
                    });

                    // Ends the progress line so following output starts on a new line.
                    Console.WriteLine();
                    componentDownloadFilePaths.Add(filePath);
                }

                InstallLogger.Instance.AddInstallationLog(applicationInstallRequest, "Successfully downloaded " + component.Name, InstallLogTypes.Normal, component.Id.ToString());
            }

            if (createInstallPackage)
            {
                Console.WriteLine("Creating main install package. Please wait...");

                // Save deploy package detail to json file inside directory so that install knows what to install
                var deployPackageJsonFile = System.IO.Path.Combine(destinationDirectory, deployPackage.ApplicationVersionId.ToString() + ".dpackage");

                if (File.Exists(deployPackageJsonFile))
                {
                    File.Delete(deployPackageJsonFile);
                }

                // Do not include ftp connection detail in the package for security reasons
                deployPackage.FTPConnection = null;
                // The FTP connection must be nulled before this serialization to stay out of the
                // file; this also clears it on the caller's deploy package object.
                File.WriteAllText(deployPackageJsonFile, Newtonsoft.Json.JsonConvert.SerializeObject(deployPackage));

                // Package all installation packages of all the components into one
                var mainPackageFile = System.IO.Path.Combine(Configuration.DownloadPath, deployPackage.ApplicationVersionId.ToString() + ".ipackage");
                Archiver.CreateArchive(destinationDirectory, mainPackageFile);

                // Filepath to access from the main packager
                componentDownloadFilePaths.Clear();
                componentDownloadFilePaths.Add(mainPackageFile);
                Console.WriteLine("Done.");
            }

            // Clearing the flag lets the next DownloadPackage call fetch database scripts again.
            databasesDownloaded = false;
            currentInstallRequest = null;
            return componentDownloadFilePaths;
        }

        /// <summary>
        /// Downloads the Complete DML of the specified component's version to the selected path.
        /// </summary>
        /// <param name="ftpClient"></param>
        /// <param name="component"></param>
        /// <param name="version"></param>
        /// <param name="destinationDirectory"></param>
        /// <returns></returns>
        public string DownloadCompleteDML(IFTPClient ftpClient, Component component, ComponentVersion version, string destinationDirectory)
        {
            // Uses the same remote layout as component packages but with the .cdml extension; for
            // Branch "main" and version 4.0 with no SourceRelativePath the path is main\4.0.cdml.
            var completeDMLFileName = version.Version.ToString() + ".cdml";

            var completeDMLRelativeFilePath = completeDMLFileName;
            if (!string.IsNullOrWhiteSpace(version.Branch))
            {
                completeDMLRelativeFilePath = Path.Combine(version.Branch, completeDMLRelativeFilePath);
            }
            if (!string.IsNullOrWhiteSpace(component.SourceRelativePath))
            {
                completeDMLRelativeFilePath = Path.Combine(component.SourceRelativePath, completeDMLRelativeFilePath);
            }

            var cdmlPath = ftpClient.DownloadFile(completeDMLRelativeFilePath, destinationDirectory, percent =>
            {
                Console.Write("\rDownloading complete DML for {0} version {1}: {2}%", component.Name, version.Version, (int)percent);
            });

            Console.WriteLine();
            // Returns the local path produced by DownloadFile so the caller can add it to its
            // result list.
            return cdmlPath;
        }

        private string GetFileHash(string filePath)
        {
            // Returns null for a blank or missing path, which the caller treats the same as a hash
            // mismatch.
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
            {
                return null;
            }

            // The using block closes the file as soon as the hash is computed, so the file is not
            // held open during a later re-download to the same location.
            using (FileStream fileStream = File.OpenRead(filePath))
            {
                HashService hashService = new HashService(HashServiceProviderEnum.SHA256);
                string hash = hashService.Encrypt(fileStream);
                return hash;
            }
        }
        
        /// <summary>
        /// Gets a stream of the component file
        /// </summary>
        /// <param name="componentId"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public FileStream GetComponentFileStream(Guid componentId, string version, string fileName = null, bool isDatabase = false, string stage = null, string componentName = null)
        {
            try
            {
                // Check if component of specified version has been downloaded
                string filePath = null;
                
                // Component packages are looked up as DownloadPath\<componentId>\<fileName>;
                // database scripts as DownloadedScriptsFolder\<componentName>\<stage>\<fileName>.
                if (!isDatabase)
                {
                    filePath = System.IO.Path.Combine(Configuration.DownloadPath, componentId.ToString());
                }
                else
                {
                    // Both stage and component name are needed to build the script folder, so
                    // either missing is rejected before any disk access.
                    if (stage == null)
                    {
                        throw new HandledException("Stage must not be null!");
                    }

                    if (componentName == null)
                    {
                        throw new HandledException("Component name must not be null!");
                    }

                    filePath = Configuration.DownloadedScriptsFolder;
                    filePath = System.IO.Path.Combine(filePath, componentName);
                    filePath = System.IO.Path.Combine(filePath, stage);
                }
                
                // A missing folder or file returns null instead of throwing, so callers treat "not
                // downloaded yet" and "nothing to serve" alike.
                if (!Directory.Exists(filePath))
                {
                    return null;
                }
                
                if (string.IsNullOrWhiteSpace(fileName))
                {
                    // With no file name given, the version string plus .zip is used, so
                    // GetComponentFileStream(id, "1.2.0") opens DownloadPath\<id>\1.2.0.zip.
                    fileName = version + ".zip";
                }
                filePath = System.IO.Path.Combine(filePath, fileName);
                
                if (!File.Exists(filePath))
                {
                    return null;
                }

                // Return the file stream
                return new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception ex)
            {
                // Any exception, including the HandledExceptions for missing stage or name, is
                // logged and turned into a null result.
                Log.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the size of the component file
        /// </summary>
        /// <param name="componentId"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public long GetComponentFileSize(Guid componentId, string version, string fileName = null, bool isDatabase = false, string stage = null, string componentName = null)
        {
            // Opens the file only to read its length; a missing file gives 0, which cannot be told
            // apart from an empty file.
            var fileStream = GetComponentFileStream(componentId, version, fileName, isDatabase, stage, componentName);

            if (fileStream == null)
            {
                return 0;
            }

            var size = fileStream.Length;

            fileStream.Dispose();
            fileStream.Close();

            return size;
        }

        /// <summary>
        /// Downloads and stores "scripts" ' Note: The "scripts" could be any kind of charm of scripts, but we should consider only database scripts as "scripts" in the context to keep it simple & scalable!
        /// </summary>
        /// <param name="environmentId"></param>
        /// <param name="componentsToInstall"></param>
        /// <param name="getLatestInstallation"></param>
        /// <param name="logger"></param>
        /// <param name="ftpClient"></param>
        public void DownloadScripts(Guid environmentId, List<Guid> componentsToInstall = null, bool getLatestInstallation = false, Action<LogEntry> logger = null, IFTPClient ftpClient = null)
        {
            try
            {
                // A call that arrives while another is in the download loop gets only a log
                // message, with no wait and no download.
                if (downloadingScripts)
                {
                    if (logger != null)
                    {
                        logger.Invoke(new LogEntry("Downloading is in progress...", LogEntryTypes.Normal));
                    }
                    return;
                }

                if (logger != null)
                {
                    logger.Invoke(new LogEntry("Starting downloads...", LogEntryTypes.Normal));
                }

                // Without an environment there is no connection data to find, so nothing is
                // downloaded.
                if (environmentId == default(Guid))
                {
                    if (logger != null) logger.Invoke(new LogEntry("EnvironmentId is empty, skipping download", LogEntryTypes.Normal));
                    return;
                }

                // Get environment connection data, get the component repository first
                var environmentsRepository = new EnvironmentsRepository(Configuration.GetAdminConnectionString()); // Note: Use the owner connection to know the platform registry information! This is the logic to keep it simple!
                // The admin connection is used only to find the environment's own connection data;
                // every later repository uses the environment's connection string.
                ConnectionData environmentConnectionData = environmentsRepository.GetEnvironmentConnectionData(environmentId, true);
                var connectionString = Configuration.GetConnectionString(environmentConnectionData, true);

                DL.Installation latestInstallation = null;
                if (getLatestInstallation)
                {
                    var installationsRepository = new InstallationsRepository(connectionString);
                    // The latest completed installation of the platform application supplies the
                    // application version used to find the newest script version.
                    latestInstallation = installationsRepository.GetLatestCompletedInstallation(Constants.HRPPlatformApplicationId, true);
                }

                var componentsRepository = new ComponentsRepository(connectionString);
                List<DL.Component> databaseComponents = componentsRepository.GetComponentsOfType(ComponentTypes.Database);

                if (componentsToInstall != null)
                {
                    // A null list means all active database components; a non-null list keeps only
                    // those with matching ids, so an empty list keeps none.
                    databaseComponents = databaseComponents.Where(el => componentsToInstall.Contains(el.Id)).ToList();
                }

                if (!databaseComponents.Any())
                {
                    if (logger != null) logger.Invoke(new LogEntry("No database components are active, skip downloading...", LogEntryTypes.Normal));
                    return;
                }

                var databaseRepository = new DatabaseRepository(connectionString);

                // The environment's stage supplies both the branch folder name and the fallback
                // stage id for the service query.
                var stage = new EnvironmentsRepository(connectionString).GetEnvironmentStage(environmentId);

                // If branch and stage both are empty this means "Use Stage" option is selected. We should assign the stage as the branch then
                var branch = string.IsNullOrWhiteSpace(stage.Branch) ? stage.Name : stage.Branch;

                // Set only after the early returns above, so those returns never leave the flag
                // set.
                downloadingScripts = true;
                var componentVersionsToDownload = new List<ComponentVersion>();

                foreach (var databaseComponent in databaseComponents)
                {
                    componentVersionsToDownload.Clear();
                    // The oldest version currently found for this component in the environment
                    // marks where the download range starts; without it the component is skipped
                    // with a warning.
                    var oldestVersion = DatabaseManager.Instance.GetOldestDatabaseVersion(databaseComponent.Id, environmentConnectionData);

                    if (oldestVersion == null)
                    {
                        if (logger != null) logger.Invoke(new LogEntry("Could not get " + "oldest version for component " + databaseComponent.Name, LogEntryTypes.Warning));
                        continue;
                    }

                    string newestVersion = null;
                    // The application version id comes from the latest completed installation,
                    // else from the current install request, else null.
                    UsingServiceClient.Do<DeployClient>(new DeployClient(), client => newestVersion = client.GetNewestComponentVersion(databaseComponent.Id, latestInstallation?.ApplicationVersionId ?? currentInstallRequest?.ApplicationVersionId));

                    if (string.IsNullOrWhiteSpace(newestVersion))
                    {
                        if (logger != null) logger.Invoke(new LogEntry("Could not get " + "newest version for component " + databaseComponent.Name, LogEntryTypes.Warning));
                        continue;
                    }

                    // The service returns the versions between oldest and newest for the request's
                    // stage, or the environment's stage when the request has none.
                    UsingServiceClient.Do<DeployClient>(new DeployClient(), client => componentVersionsToDownload = client.GetComponentVersionsToDownload(databaseComponent.Id, oldestVersion, newestVersion, currentInstallRequest?.ApplicationVersion?.StageId ?? stage.Id));

                    if (!componentVersionsToDownload.Any())
                    {
                        if (logger != null) logger.Invoke(new LogEntry("Didn't find any newer scripts for " + databaseComponent.Name + "...", LogEntryTypes.Warning));
                        continue;
                    }

                    // Get ftp server connection information by calling a service function
                    if (ftpClient == null)
                    {
                        FTPServer ftpServer = new FTPServer();
                        UsingServiceClient.Do<DeployClient>(new DeployClient(), client => ftpServer = client.GetFTPConnection());

                        ftpClient = ClientFactory.GetClient(new FtpConnectionInfo(
                            ftpServer.Host,
                            ftpServer.Username,
                            ftpServer.Password,
                            null,
                            ftpServer.EnableSsl,
                            null,
                            null));
                    }

                    foreach (ComponentVersion version in componentVersionsToDownload)
                    {
                        // Every version is forced onto the environment's branch, whatever branch
                        // the service returned, so the remote and local folders both use it.
                        version.Branch = branch;
                        // Scripts are stored as
                        // DownloadPath\DownloadedScriptsFolder\<componentName>\<branch>\<version>.sql;
                        // for component Core, branch UAT and version 5.2 the remote path is
                        // Core\UAT\5.2.sql.
                        var destDirectory = System.IO.Path.Combine(Configuration.DownloadPath, Configuration.DownloadedScriptsFolder, databaseComponent.Name, version.Branch);

                        if (!System.IO.Directory.Exists(destDirectory))
                        {
                            System.IO.Directory.CreateDirectory(destDirectory);
                        }

                        var relativeFilePath = System.IO.Path.Combine(databaseComponent.Name, version.Branch, version.Version.ToString() + ".sql");

                        var logMessage = "Downloading " + databaseComponent.Name + ", version " + version.Version;

                        if (logger != null) logger.Invoke(new LogEntry(logMessage, LogEntryTypes.Normal));

                        try
                        {
                            ftpClient.DownloadFile(relativeFilePath, destDirectory, percent =>
                            {
                                Console.Write("\rProgress: {0}%", (int)percent);
                            });
                            Console.WriteLine("\n");

                            logMessage = "Successfully downloaded " + databaseComponent.Name + ", version " + version.Version;
                            if (logger != null) logger.Invoke(new LogEntry(logMessage, LogEntryTypes.Normal));
                        }
                        catch (Exception ex)
                        {
                            // A failed version is logged and the loop continues with the next
                            // version, so one missing script does not stop the rest.
                            if (logger != null) logger.Invoke(new LogEntry("Error at version " + version.Version + ": " + ex.Message, LogEntryTypes.Error));
                        }
                    }
                }

                if (logger != null) logger.Invoke(new LogEntry("Finished downloading scripts", LogEntryTypes.Normal));
                // Reset here on success and in the catch below on failure, so a failed run does
                // not block later calls.
                downloadingScripts = false;
            }
            catch (Exception ex2)
            {
                // Any failure outside the per-file downloads ends the whole run, and the error
                // with all inner messages goes to both the log and the callback.
                Log.Error(ex2);
                if (logger != null) logger.Invoke(new LogEntry(ex2.GetAllMessages(), LogEntryTypes.Error));
                downloadingScripts = false;
            }
        }

        private bool CheckIfHostIsSftp(string host)
        {
            if (host.Contains("sftp"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
