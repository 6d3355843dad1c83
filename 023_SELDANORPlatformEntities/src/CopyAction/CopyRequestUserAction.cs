/*
 * Records a user's approve or reject decision on a copy request, with the date, a comment and the
 * user's details; Status lists the states a request moves through.
 */
using System;

namespace SELDANOR.Platform.Entities.CopyAction
{
    /// <summary>
    /// Separate from Licensing.Status by namespace, so code that imports both namespaces must
    /// qualify the name.
    /// </summary>
    public enum Status
    {
        None = 0,
        AwaitingApproval = 1,
        Rejected = 2,
        Approved = 3,
        QueuedForCopying = 4, //Approved but not yet copied
        Copying = 5,
        Failed = 6,
        Success = 7,
        Cancelled = 8,
        Expired = 9
    }

    public class CopyRequestUserAction
    {
        public int Id { get; set; }
        public int CopyRequestId { get; set; }

        public DateTime Date { get; set; }

        public bool IsApproved { get; set; }

        public string Description { get; set; }

        public string ExternalUserId { get; set; }

        public string UserEmail { get; set; }
    }
}
