using Microsoft.SqlServer.Dac;
using SELDANOR.Data;
using System;

namespace SELDANOR.DacPac
{
    /// <summary>
    /// Extracts a database schema into a dacpac and deploys a dacpac to a database, through DacFx, on the
    /// instance and database of the connection data. DacFx messages are passed on through Message.
    /// </summary>
    public class Publisher
    {
        private readonly ConnectionData connectionData;

        public event EventHandler<DacMessageEventArgs> Message;

        public Publisher(ConnectionData connectionData)
        {
            this.connectionData = connectionData;
        }

        /// <summary>
        /// Extracts the schema of the database into dacPacFilePath (application name = database name,
        /// version 1.0 when none is given).
        /// </summary>
        public void GeneratePackage(string dacPacFilePath, string description, Version version, DacExtractOptions options)
        {
            CreateServices().Extract(dacPacFilePath, connectionData.Database, connectionData.Database, version ?? new Version(1, 0), description, null, options);
        }

        /// <summary>
        /// Deploys the dacpac to the database; with upgradeExisting an existing database is brought up to
        /// the dacpac's schema, without it the database must not exist yet.
        /// </summary>
        public void Deploy(string dacPacFilePath, bool upgradeExisting, DacDeployOptions options = null)
        {
            using (var package = DacPackage.Load(dacPacFilePath))
            {
                CreateServices().Deploy(package, connectionData.Database, upgradeExisting, options);
            }
        }

        private DacServices CreateServices()
        {
            var services = new DacServices(connectionData.GenerateConnectionString(true));
            services.Message += (sender, e) => Message?.Invoke(this, e);
            return services;
        }
    }
}
