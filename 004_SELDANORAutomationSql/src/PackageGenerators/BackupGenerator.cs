/*
 * Builds a backup-based package by having BackupManager back up the connection's database under a
 * generated name, and returns the file path that BackupManager reports.
 */
using SELDANOR.Data;
using SELDANOR.DacPac;
using System;
using System.IO.Compression;

namespace SELDANOR.Automation.Sql.PackageGenerators
{
    public class BackupGenerator : BasePackageGenerator
    {
        public BackupGenerator(PackageGenerationOptions options, Action<Progress> progress = null) : base(options, progress)
        { }

        public override string GenerateDatabasePackage(string packageFolderPath, ConnectionData connectionData)
        {
            // The yyyyMMdd_HHmm stamp has minute precision, so two backups of one database taken
            // in the same minute get the same name.
            var finalPackageFileName = string.Format("{0}_{1}", connectionData.Database, DateTime.Now.ToString("yyyyMMdd_HHmm"));
            var backupFilePath =  new BackupManager(connectionData).Backup(connectionData.Database, finalPackageFileName);

            return backupFilePath;
        }
    }
}
