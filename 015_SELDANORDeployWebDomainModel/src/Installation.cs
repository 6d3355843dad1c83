/*
 * Record of one installation run in an environment. It covers when the run was added, started and
 * ended, and which application and version it installs. It also holds the status,
 * installation-level and component-level logs, the user, and verification, databases-only, stage
 * and branch details.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class Installation {
        public Guid? Id { get; set; }
        public DateTime? DateAdded { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public Guid? ApplicationId { get; set; }
        public int? ApplicationVersionId { get; set; }
        public string VersionName { get; set; }
        public Guid EnvironmentId { get; set; }
        public int Count { get; set; }
        /// <summary>
        /// Defaults to Queued (0) when not set.
        /// </summary>
        public InstallationStatus Status { get; set; }
        public List<InstallationLog> InstallationLogs { get; set; }
        public List<InstallationComponentLog> InstallationComponentLogs { get; set; }
        public ConnectedUser User { get; set; }
        public bool IsVerified { get; set; }
        public bool DatabasesOnly { get; set; }
        public string Stage { get; set; }
        public string Branch { get; set; }
    }
}
