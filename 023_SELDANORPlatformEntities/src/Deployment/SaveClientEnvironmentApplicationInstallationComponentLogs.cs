/*
 * Holds one component log entry of an installation, like
 * ClientEnvironmentApplicationInstallationLogs but tied to a client environment server and with a
 * non-nullable date.
 */
using System;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class SaveClientEnvironmentApplicationInstallationComponentLogs
    {
        public long Id { get; set; }
        public Guid ClientEnvironmentApplicationInstallationId { get; set; }
        public Guid ClientEnvironmentServerId { get; set; }
        public DateTime Date { get; set; }
        public string Message { get; set; }
        public int Type { get; set; }
        public Guid ComponentVersionId { get; set; }
    }
}
