/*
 * One copy job that moves a company from a source client and environment to a destination. The job
 * is tracked by state and dates and is split into ActionComponent entries, each of which points
 * back through ActionId. Admin users in UsersToLogin and UsersToKeep go with the job.
 */
using System;
using System.Collections.Generic;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Platform.Entities.Security;

namespace SELDANOR.Platform.Entities.CopyAction
{
    /// <summary>
    /// Values are given explicitly, so stored numbers stay the same if members are reordered.
    /// </summary>
    public enum ActionStates
    {
        None = 0,
        Queued = 1,
        Copying = 2,
        Success = 3,
        Failed = 4,
        Cancelled = 5
    }

    public class Action
    {
        public int Id { get; set; }

        public Guid SourceClientId { get; set; }
        public string SourceClientName { get; set; }
        public Guid SourceEnvironmentId { get; set; }
        public string SourceEnvironmentName { get; set; }
        public string SourceCompany { get; set; }
        public string SourceCompanyCode { get; set; }
        public Guid SourceCompanyId { get; set; }

        public Guid DestinationClientId { get; set; }
        public string DestinationClientName { get; set; }
        public Guid DestinationEnvironmentId { get; set; }
        public string DestinationEnvironmentName { get; set; }
        public string DestinationCompany { get; set; }
        /// <summary>
        /// Nullable, unlike SourceCompanyId; the destination side also carries IsNewCompany.
        /// </summary>
        public Guid? DestinationCompanyId { get; set; }
        public string DestinationCompanyCode { get; set; }
        public bool IsNewCompany { get; set; }

        public DateTime DateAdded { get; set; }
        /// <summary>
        /// Nullable, unlike DateAdded, which always holds a value.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        public ActionStates State { get; set; }

        public Security.User User { get; set; }
        public List<ActionComponent> Components { get; set; }
        /// <summary>
        /// Links the job to a copy request, the same kind of id that CopyRequestUserAction carries.
        /// </summary>
        public int CopyRequestId { get; set; }
        public string GdprEndPoint { get; set; }
        public bool OnlyDatabases;

        public List<AdminUser> UsersToLogin { get; set; }
        public List<AdminUser> UsersToKeep { get; set; }
        public bool HasPlatform { get; set; }
    }
}
