using SELDANOR.Data;
using SELDANOR.DacPac;
using System;

namespace SELDANOR.Automation.Sql.PackageInstallers
{
    public partial class DacPacInstaller
    {
        /// <summary>
        /// Deploys the dacpac to connectionData.Database. With overwrite an existing database is dropped
        /// first; otherwise it is upgraded in place to the dacpac's schema. A missing database is created
        /// through master (Helper.CreateDatabase) before the deploy.
        /// </summary>
        public override void UpdateDatabase(string packageFilePath, ConnectionData connectionData, Boolean overwrite = false)
        {
            if (overwrite)
            {
                var backupManager = new BackupManager(connectionData);
                if (backupManager.DatabaseExists(connectionData.Database))
                    backupManager.DeleteDatabase(connectionData.Database);
            }

            Helper.CreateDatabase(connectionData);

            var publisher = new Publisher(connectionData);
            try
            {
                publisher.Message += Publisher_Message;
                publisher.Deploy(packageFilePath, true);
            }
            finally
            {
                publisher.Message -= Publisher_Message;
            }

            if (progress != null)
                progress(new Progress("Schema deployed to database " + connectionData.Database));
        }
    }
}
