/*
 * Describes one client environment: its ids, stage, network and instance numbers, the SQL
 * instances, servers and applications it contains, feature flags and synced license data.
 */
using System;
using SELDANOR.Platform.Entities.SQL;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class ClientEnvironment
    {
        /// <summary>
        /// Leaves every list property null, so callers assign them.
        /// </summary>
        public ClientEnvironment()
        {

        }

        public Guid Id { get; set; }
        public Guid ClientId { get; set; }
        public string Name { get; set; }
        public Guid StageId { get; set; }
        public List<RegisteredInstance> SQLInstances { get; set; }
        public List<ClientEnvironmentServer> EnvironmentsServers { get; set; }
        public List<EnvironmentApplication> EnvironmentApplications { get; set; }
        public int NetworkId { get; set; }
        public int InstanceId { get; set; }
        public int InstanceSiblingId { get; set; }
        public bool IsSSSEnabled { get; set; }
        public bool IsIsolated { get; set; }
        public string StageName { get; set; }
        public string HRPAdminVersion { get; set; }
        public bool IsSSSDefaultTarget { get; set; }
        /// <summary>
        /// A tree in which domains hold applications and applications hold role limits.
        /// </summary>
        public SyncLicenseData LicenseData { get; set; }
    }
}
