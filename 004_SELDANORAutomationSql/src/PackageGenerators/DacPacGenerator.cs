/*
 * Extracts the connection's database into a dacpac in the package folder through Publisher,
 * forwarding Publisher messages to the progress callback while the extraction runs.
 */
using Microsoft.SqlServer.Dac;
using SELDANOR.Data;
using SELDANOR.DacPac;
using System;

namespace SELDANOR.Automation.Sql.PackageGenerators
{
    public class DacPacGenerator : BasePackageGenerator
    {
        private DacExtractOptions dacPacOptions;
        private Version version;
        public DacPacGenerator(PackageGenerationOptions options, Action<Progress> progress = null, DacExtractOptions dacPacOptions = null, Version version = null) : base(options, progress)
        {
            this.dacPacOptions = dacPacOptions;
            this.version = version;
        }

        public override string GenerateDatabasePackage(string packageFolderPath, ConnectionData connectionData)
        {
            // The file is named after the database, so database Sales with folder C:\out gives
            // C:\out\Sales.dacpac and replaces any earlier extraction there.
            var dacPacFilePath = System.IO.Path.Combine(packageFolderPath, connectionData.Database + ".dacpac");

            var publisher = new Publisher(connectionData);
            try
            {
                publisher.Message += Publisher_Message;
                // The constructor's version wins over options.Version; with both absent, null is
                // passed.
                publisher.GeneratePackage(dacPacFilePath, null, version ?? options?.Version, dacPacOptions);
            }
            finally
            {
                // Unsubscribing in finally detaches the handler even when GeneratePackage throws,
                // so a reused publisher does not keep forwarding to this generator.
                publisher.Message -= Publisher_Message;
            }

            return dacPacFilePath;
        }

        private void Publisher_Message(object sender, DacMessageEventArgs e)
        {
            if (progress == null)
                return;

            progress(new Progress(e.Message.Message));
        }        
    }
}
