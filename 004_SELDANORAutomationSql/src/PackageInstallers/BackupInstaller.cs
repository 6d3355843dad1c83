/*
 * Restores the connection's target database from the backup file given as the package, passing the
 * overwrite flag straight to BackupManager.
 */
using SELDANOR.Data;
using System;

namespace SELDANOR.Automation.Sql.PackageInstallers
{
    public class BackupInstaller : BasePackageInstaller
    {
        public BackupInstaller(Action<Progress> progress) : base(progress)
        {

        }

        public override void UpdateDatabase(string packageFilePath, ConnectionData connectionData, bool overwrite = false)
        {
            new BackupManager(connectionData).Restore(connectionData.Database, packageFilePath, overwrite);
        }
    }
}
