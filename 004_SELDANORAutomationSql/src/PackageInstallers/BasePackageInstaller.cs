/*
 * Base for the package installers: it keeps an optional progress callback in an internal field for
 * subclasses, which deploy a package file into the connection's database.
 */
using SELDANOR.Data;
using System;

namespace SELDANOR.Automation.Sql.PackageInstallers
{
    public abstract class BasePackageInstaller
    {
        internal Action<Progress> progress;

        public BasePackageInstaller(Action<Progress> progress = null)
        {
            this.progress = progress;
        }

        public abstract void UpdateDatabase(string packageFilePath, ConnectionData connectionData, Boolean overwrite = false);
    }
}
