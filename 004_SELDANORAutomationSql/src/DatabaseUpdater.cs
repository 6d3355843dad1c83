/*
 * Chooses how a database is packaged or deployed, based on the strategy argument.
 * GenerateDatabasePackage prepares the package folder, hands the work to a backup, dacpac or dbp
 * generator, and returns the path that generator reports. UpdateDatabase checks that the package
 * file exists and hands it to the matching installer. Both methods store the progress callback in
 * a shared field, and Publisher_Message reads that field. The strategies None and Erase match no
 * case, so generating with them returns null and updating does nothing.
 */
using Microsoft.SqlServer.Dac;
using SELDANOR.Automation.Sql.PackageGenerators;
using SELDANOR.Automation.Sql.PackageInstallers;
using SELDANOR.Data;
using SELDANOR.DacPac;
using System;
using System.Data.SqlClient;
using System.IO;

namespace SELDANOR.Automation.Sql
{
    public enum DatabaseDeploymentStrategy
    {
        None = 0,
        DacPac = 1,
        Dbp = 2,
        BackupRestore = 3,
        Erase = 4,
    }

    public class DatabaseUpdater
    {
        public PackageGenerationOptions Options { get; set; }
        private Action<Progress> progress;
        public string GenerateDatabasePackage(string packageFolderPath,
                                            ConnectionData connectionData,
                                            Action<Progress> progress = null,
                                            DatabaseDeploymentStrategy strategy = DatabaseDeploymentStrategy.DacPac,
                                            DacExtractOptions dacPacOptions = null, Version version = null)
        {
            // A caller-set Options is kept; defaults are created only when it is null, and later
            // calls on the same instance reuse them.
            Options = Options ?? new PackageGenerationOptions();           
            this.progress = progress;

            // ClearFolderAtStart deletes the whole folder recursively, earlier packages included,
            // and the next step recreates it empty.
            if (Options.ClearFolderAtStart && Directory.Exists(packageFolderPath))
                Directory.Delete(packageFolderPath, true);

            if (!Directory.Exists(packageFolderPath))
                Directory.CreateDirectory(packageFolderPath);

            string packagePath = null;

            switch (strategy)
            {
                case DatabaseDeploymentStrategy.BackupRestore:
                    // BackupGenerator gets no progress callback, and it names its file after the
                    // database and time rather than using packageFolderPath.
                    packagePath = new BackupGenerator(Options).GenerateDatabasePackage(packageFolderPath, connectionData); 
                    break;
                case DatabaseDeploymentStrategy.DacPac:
                    // A non-null version passed here takes precedence over Options.Version inside
                    // the generator.
                    packagePath = new DacPacGenerator(Options, this.progress, dacPacOptions, version)
                                        .GenerateDatabasePackage(packageFolderPath, connectionData);
                    break;
                case DatabaseDeploymentStrategy.Dbp:
                    packagePath = new DbpGenerator(Options, this.progress, dacPacOptions, version)
                                        .GenerateDatabasePackage(packageFolderPath, connectionData);
                    break;
            }
            return packagePath;
        }

        public void UpdateDatabase(string packageFilePath, ConnectionData connectionData, Action<Progress> progress = null,
                                   DatabaseDeploymentStrategy strategy = DatabaseDeploymentStrategy.DacPac, bool overwrite = false)
        {
            // The existence check comes before the callback is stored, so a missing file fails
            // without touching the progress field.
            if (!File.Exists(packageFilePath))
                throw new SELDANOR.Common.HandledException("Package does not exist at path: " + packageFilePath);

            this.progress = progress;

            switch (strategy)
            {

                case DatabaseDeploymentStrategy.BackupRestore:
                    new BackupInstaller(progress).UpdateDatabase(packageFilePath, connectionData, overwrite);
                    break;
                case DatabaseDeploymentStrategy.DacPac:
                    new DacPacInstaller(progress).UpdateDatabase(packageFilePath, connectionData, overwrite);
                    break;
                case DatabaseDeploymentStrategy.Dbp:
                    new DbpPacInstaller(progress).UpdateDatabase(packageFilePath, connectionData, overwrite);
                    break;                
            }
        }

        
        private void Publisher_Message(object sender, DacMessageEventArgs e)
        {
            if (progress == null)
                return;
            
            progress(new Progress(e.Message.Message));
        }
    }
}
