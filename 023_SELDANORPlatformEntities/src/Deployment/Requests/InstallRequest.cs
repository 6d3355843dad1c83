/*
 * Extends AgentRequest for a component install. It holds target ids and version, skip, DACPAC and
 * offline flags, per-component settings, an offline package path, versions to install and a
 * database connection to run against.
 */
namespace SELDANOR.Platform.Entities.Deployment.Requests
{
    using System;
    using System.Collections.Generic;
    using SELDANOR.Data;

    public class InstallRequest : AgentRequest
    {
        public Guid AgentComponentInstallationId { get; set; }
        public Guid ComponentId { get; set; }
        public ComponentVersion Version { get; set; }
        public bool SkipVersionTest { get; set; }
        public bool UseDacPac { get; set; }
        public Guid EnvironmentId { get; set; }

        /// <summary>
        /// Keyed by component Guid, and each value maps setting names to values.
        /// </summary>
        public Dictionary<Guid, Dictionary<string, string>> ComponentsSettings { get; set; }
        public string OfflineInstallPackageFilePath { get; set; }
        public Guid? InstallationId { get; set; }
        /// <summary>
        /// HasCriticalError and HasNonCriticalError are independent, so both can be set.
        /// </summary>
        public bool HasCriticalError { get; set; }
        public bool HasNonCriticalError { get; set; }
        public bool IsOffline { get; set; }
        public bool SkipSync { get; set; }
        public ConnectionData DatabaseToRunConnectionData { get; set; }
        public Guid InstallationComponentItemId { get; set; }
        public List<ComponentVersion> VersionsToInstall { get; set; }
    }
}
