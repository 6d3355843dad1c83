/*
 * Holds one installation log line: long id, timestamp, message, integer type and component
 * version.
 */
using System;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class InstallationLog
    {
        public long Id { get; set; }
        public Guid InstallationId { get; set; }
        public DateTime Date { get; set; }
        public string Message { get; set; }
        public int Type { get; set; }
        public Guid ComponentVersionId { get; set; }
    }
}
