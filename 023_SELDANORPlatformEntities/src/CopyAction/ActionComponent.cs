/*
 * One database copy inside an Action, from a source instance and database to a destination, with
 * its own state, dates and anonymization choice.
 */
using System;

namespace SELDANOR.Platform.Entities.CopyAction
{
    /// <summary>
    /// Adds download, deploy and approval steps, so the numbers differ from ActionStates: Success
    /// is 3 there but 5 here.
    /// </summary>
    public enum ActionComponentStates
    {
        None = 0,
        Queued = 1,
        Generating = 2,
        Downloading = 3,
        Deploying = 4,
        Success = 5,
        Failed = 6,
        Cancelled = 7,
        AwaitingApproval = 8,
        Rejected = 9,
        Expired = 10
    }

    /// <summary>
    /// Set alongside ToAnon; the level and the flag are separate fields.
    /// </summary>
    public enum AnonLevel
    {
        NoAnonymization = 0,
        CompleteAnonymization = 1,
        AnonymizationWithSalariesVisible = 2
    }

    public class ActionComponent
    {
        public int Id { get; set; }

        public int ActionId { get; set; }

        public int SourceInstanceId { get; set; }
        public string SourceInstanceName { get; set; }
        public string SourceDatabase { get; set; }

        public int DestinationInstanceId { get; set; }
        public string DestinationInstanceName { get; set; }
        public string DestinationDatabase { get; set; }

        /// <summary>
        /// A plain int with no enum defined for it here.
        /// </summary>
        public int Strategy { get; set; }

        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        public ActionComponentStates State { get; set; }

        public bool ToAnon { get; set; }
        public AnonLevel AnonLevel { get; set; }
        public String Exceptions { get; set; }

        public bool DeleteFiles { get; set; }

        public bool IsTM { get; set; }
    }
}
