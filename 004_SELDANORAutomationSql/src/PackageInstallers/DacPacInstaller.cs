/*
 * Installs dacpac packages; Publisher_Message wraps each DAC message text in a Progress and passes
 * it to the callback, doing nothing when no callback was given.
 */
using Microsoft.SqlServer.Dac;
using SELDANOR.Data;
using SELDANOR.DacPac;
using System;
using System.Data.SqlClient;

namespace SELDANOR.Automation.Sql.PackageInstallers
{
    public partial class DacPacInstaller : BasePackageInstaller
    {
        public DacPacInstaller(Action<Progress> progress) : base(progress)
        { }

        private void Publisher_Message(object sender, DacMessageEventArgs e)
        {
            if (progress == null)
                return;

            progress(new Progress(e.Message.Message));
        }
    }
}
