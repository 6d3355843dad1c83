/*
 * Data holder for one version of an application, identified by an int Id, with its build
 * reference, creation date and component list.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class ApplicationVersion {
        public int Id { get; set; }
        public string Version { get; set; }
        public int ApplicationBuildId { get; set; }
        public DateTime? DateCreated { get; set; }
        public List<Component> Components { get; set; }
        public Guid StageId { get; set; }
        public Guid InstallationId { get; set; }

        public ApplicationVersion() { }
        /// <summary>
        /// Sets only Id, so Components stays null and callers must assign a list before adding to
        /// it.
        /// </summary>
        public ApplicationVersion(int id) {
            Id = id;

        }
    }
}
