/*
 * Records one application installation run in a client environment: the application and version by
 * id and name, the dates, the status and the components.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class ClientEnvironmentApplicationInstallation
    {
        public Guid Id { get; set; }
        public Guid ClientEnvironmentId { get; set; }
        public Guid? ApplicationId { get; set; }
        public int? ApplicationVersionId { get; set; }
        public string ApplicationName { get; set; }
        public string ApplicationVersion { get; set; }
        public DateTime DateAdded { get; set; }
        /// <summary>
        /// DateStarted and DateEnded are nullable, so null means that time is not recorded.
        /// </summary>
        public DateTime? DateStarted { get; set; }
        public DateTime? DateEnded { get; set; }
        public InstallationStatus Status { get; set; }
        public List<Component> Components { get; set; }
    }
}
