/*
 * Status entry for one item of an installation component, tied to its installation, with version,
 * identifier, date and user name.
 */
using SELDANOR.Data;
using System;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class InstallationComponentItem {
        public Guid Id { get; set; }
        public Guid InstallationComponentId { get; set; }
        public Guid InstallationId { get; set; }
        /// <summary>
        /// Defaults to Queued (0).
        /// </summary>
        public InstallationStatus Status { get; set; }
        public string Version { get; set; }
        public string Identifier { get; set; }
        public DateTime Date { get; set; }
        public string UserName { get; set; }
    }
}
