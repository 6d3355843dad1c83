/*
 * Mutable data holder for an application as seen in one environment: its identity, installed
 * version, install status and date, and the related Installation. The nullable fields
 * ApplicationVersionId, InstallDate and ApplicationStageId stay null when unset.
 */
using System;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class Application {
        public Guid Id { get; set; }
        public Guid InstalledApplicationId { get; set; }
        public string Name { get; set; }
        public Guid EnvironmentId { get; set; }
        public int? ApplicationVersionId { get; set; }
        public string VersionName { get; set; }
        public DateTime? InstallDate { get; set; }
        public InstallationStatus Status { get; set; }
        public Installation Installation { get; set; }
        public string OfflineFilePath { get; set; }
        public Guid? ApplicationStageId { get; set; }
        public string Branch { get; set; }
        public string Stage { get; set; }

        public Application() { }
        /// <summary>
        /// Sets only Id and Name. Every other property keeps its default, so Status starts as
        /// Queued (0) and the other Guid fields start as Guid.Empty.
        /// </summary>
        public Application(Guid id, string name) {
            this.Id = id;
            this.Name = name;
        }
    }
}
