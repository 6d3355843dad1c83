/*
 * Records an application installation scheduled for an environment, with the scheduled date, the
 * entered date and an expiry flag, and nothing here keeps the two dates in step.
 */
using System;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class ScheduledInstallation
    {
        public Guid Id { get; set; }
        public Guid EnvironmentId { get; set; }
        public Guid ApplicationId { get; set; }
        public DateTime ScheduledDate { get; set; }
        public string ApplicationName { get; set; }
        public RSDatetime InputDate { get; set; }
        public bool IsExpired { get; set; }
    }
}
