using SELDANOR.Automation.Sql.PackageGenerators;
using SELDANOR.Compression;
using SELDANOR.Data;
using SELDANOR.DacPac;
using System;
using System.Data.SqlClient;
using System.IO;

namespace SELDANOR.Automation.Sql.PackageInstallers
{
    public class DbpPacInstaller : DacPacInstaller
    {
        public DbpPacInstaller(Action<Progress> progress) : base(progress)
        { }

        /// <summary>
        /// Extracts the archive into a new work folder under the temporary folder, deploys the
        /// contained dacpac, then applies its DML scripts.
        /// </summary>
        public override void UpdateDatabase(string packageFilePath, ConnectionData connectionData, Boolean overwrite = false)
        {
            var workingFolder = ExtractPackage(packageFilePath);

            // The dacpac inside must be named after the target database, matching how
            // DacPacGenerator names it.
            var dacPac = Path.Combine(workingFolder, connectionData.Database + ".dacpac");

            if (!File.Exists(dacPac))
                throw new SELDANOR.Common.HandledException("No package exists at path {0}. First generate a package.", dacPac);

            // Overwrite is always false for the schema step here, whatever the caller passed.
            base.UpdateDatabase(dacPac, connectionData, false);

            // DML runs after the schema deploy so the tables it writes to already exist.
            var dmlFolder = Path.Combine(workingFolder, DbpGenerator.DmlFolderRelativePath);
            using (var connection = new SqlConnection(connectionData.GenerateConnectionString(true)))
            {
                new Generator(connection, dmlFolder).ApplyDML((output) =>
                {
                    if (progress != null)
                        progress(new Progress(output));
                });
            }
            
            if (progress != null)
                progress(new Progress("Package deployed to database " + connectionData.Database));

            Directory.Delete(workingFolder, true);
        }

        /// <summary>
        /// Extracts the package into a new folder of its own (nothing existing is deleted) and returns it.
        /// </summary>
        public static string ExtractPackage(string packageFilePath)
        {
            var workingFolder = Path.Combine(Path.GetTempPath(), "dbp_" + Guid.NewGuid().ToString("N"));

            Archiver.ExtractArchive(packageFilePath, workingFolder);

            return workingFolder;
        }
    }
}
