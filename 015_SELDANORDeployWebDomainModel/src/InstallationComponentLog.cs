/*
 * One log message for a component version within an installation, keyed by a long Id; Type is kept
 * as an int.
 */
using System;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class InstallationComponentLog {
        public long Id { get; set; }
        public Guid InstallationId { get; set; }
        public Guid ComponentVersionId { get; set; }
        public DateTime Date { get; set; }
        public string Message { get; set; }
        public int Type { get; set; }
    }
}
