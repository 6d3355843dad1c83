/*
 * Describes one company database in an environment. It holds its name, version, automatic-update
 * flag, component, existence, cleaning and admin flags, connection data and a linked
 * InstallationComponentItem.
 */
using SELDANOR.Data;
using System;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class CompanyDatabase {
        public Guid EnvironmentId { get; set; }
        public Guid CompanyDatabaseId { get; set; }
        public string DatabaseName { get; set; }
        public string DatabaseVersion { get; set; }
        public bool AutomaticUpdate { get; set; }
        public Guid ComponentId { get; set; }
        public bool Exists { get; set; }
        public bool IsMarkedForCleaning { get; set; }
        public InstallationComponentItem InstallationComponentItem { get; set; }
        public bool IsAdmin { get; set; }
        public ConnectionData ConnectionData { get; set; }
    }
}
