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
        /// Writes the dacpac and DML scripts into the package folder, then zips the whole folder
        /// into one archive.
        /// </summary>
        public override string GenerateDatabasePackage(string packageFolderPath, ConnectionData connectionData)
        {
            // The dacpac must exist in the folder before archiving, since the installer expects it
            // inside.
            base.GenerateDatabasePackage(packageFolderPath, connectionData);
            //DML
            var dmlFolderPath = Path.Combine(packageFolderPath, DbpGenerator.DmlFolderRelativePath);
            GenerateDml(connectionData, dmlFolderPath);

            //Package Folder
            var packagePath = Path.Combine(packageFolderPath, connectionData.Database + options.Extension);
            // The archive is written into the folder it compresses, so an earlier archive is
            // removed to keep it out of the new one.
            if (File.Exists(packagePath))
                File.Delete(packagePath);

            if (progress != null)
                progress(new Progress("Creating package..."));

            Archiver.CreateArchive(packageFolderPath, packagePath);

            if (progress != null)
                progress(new Progress("Package generated at " + packagePath));
            
            // Only the DML folder is removed afterwards; the dacpac stays next to the archive.
            if (options != null && options.DeleteTemporaryData && Directory.Exists(dmlFolderPath))
                Directory.Delete(dmlFolderPath, true);

            return packagePath;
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
