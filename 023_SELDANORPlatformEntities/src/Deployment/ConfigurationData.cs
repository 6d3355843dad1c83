/*
 * Bundles the main and log connection data with the client identity, sync and platform flags, SSS
 * interval in minutes, SQL Server IP and environment id.
 */
using SELDANOR.Data;

namespace SELDANOR.Platform.Entities.Deployment
{
    using System;

    public class ConfigurationData
    {
        public ConnectionData ConnectionData { get; set; }
        public ConnectionData LogConnectionData { get; set; }
        public bool Sync { get; set; }
        public bool HasPlatform { get; set; }
        public Guid ClientId { get; set; }
        public string ClientName { get; set; }
        public int SSSIntervalMinutes { get; set; }
        public string SQLServerIP { get; set; }
        public Guid EnvironmentId { get; set; }
    }
}
