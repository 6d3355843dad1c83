using Microsoft.SqlServer.Dac;
using SELDANOR.Compression;
using SELDANOR.Data;
using SELDANOR.DacPac;
using System;
using System.Data.SqlClient;
using System.IO;

namespace SELDANOR.Automation.Sql.PackageGenerators
{
    public class DbpGenerator : DacPacGenerator
    {
        public DbpGenerator(PackageGenerationOptions options, Action<Progress> progress = null, DacExtractOptions dacPacOptions = null, Version version = null) : base(options, progress, dacPacOptions, version)
        { }

        public const string DmlFolderRelativePath = "DML";

        /// <summary>
        /// Writes the dacpac and DML scripts into a work folder of their own inside the package
        /// folder, then zips that work folder into one archive in the package folder.
        /// </summary>
        public override string GenerateDatabasePackage(string packageFolderPath, ConnectionData connectionData)
        {
            // Only the dacpac and the DML folder go into the archive: older packages, backups or
            // other databases' files in the package folder stay out of it.
            var workFolderPath = Path.Combine(Path.GetFullPath(packageFolderPath), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(workFolderPath);

            // The dacpac must exist in the folder before archiving, since the installer expects it
            // inside.
            var dacPacFilePath = base.GenerateDatabasePackage(workFolderPath, connectionData);
            //DML
            var dmlFolderPath = Path.Combine(workFolderPath, DbpGenerator.DmlFolderRelativePath);
            GenerateDml(connectionData, dmlFolderPath);

            //Package Folder
            var packagePath = Path.Combine(packageFolderPath, connectionData.Database + (options?.Extension ?? ".dbp"));

            if (progress != null)
                progress(new Progress("Creating package..."));

            CreatePackage(workFolderPath, packagePath);

            if (progress != null)
                progress(new Progress("Package generated at " + packagePath));

            // The dacpac stays next to the archive; the work folder with the DML is removed.
            File.Copy(dacPacFilePath, Path.Combine(packageFolderPath, Path.GetFileName(dacPacFilePath)), true);
            if (options != null && options.DeleteTemporaryData && Directory.Exists(workFolderPath))
                Directory.Delete(workFolderPath, true);

            return packagePath;
        }

        /// <summary>
        /// Zips the content of the work folder (the dacpac at the root, the DML folder) into packagePath,
        /// replacing an earlier archive.
        /// </summary>
        public static void CreatePackage(string workFolderPath, string packagePath)
        {
            if (File.Exists(packagePath))
                File.Delete(packagePath);

            // Archiver names the entries by cutting the folder path out of each file's full folder, so
            // it gets the full path without a trailing separator ("DML" would otherwise become "ML").
            Archiver.CreateArchive(Path.GetFullPath(workFolderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), packagePath);
        }

        /// <summary>
        /// Recreates the DML folder empty before scripting so no scripts from a previous run
        /// remain.
        /// </summary>
        public void GenerateDml(ConnectionData sourceConnectionData, String dmlFolderPath)
        {
            if (Directory.Exists(dmlFolderPath))
                Directory.Delete(dmlFolderPath, true);
            
            Directory.CreateDirectory(dmlFolderPath);

            using (var connection = new SqlConnection(sourceConnectionData.GenerateConnectionString(true)))
            {
                new Generator(connection, dmlFolderPath).GenerateDML(null, (output) =>
                {
                    if (progress != null)
                        progress(new Progress(output));
                });
            }
        }
    }
}
