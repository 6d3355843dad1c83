/*
 * Holds thirteen status values as string fields whose text matches each field name; with no
 * instance members, callers compare or store these strings directly.
 */
namespace SELDANOR.Projects.DM
{
    public class ClientChangeRequestStatus
    {
        /// <summary>
        /// The fields are static readonly rather than const, so callers read each value at run time
        /// instead of copying it in when they compile.
        /// </summary>
        public static readonly string Initialized = "Initialized";
        public static readonly string AwaitingEstimation = "AwaitingEstimation";
        public static readonly string Estimated = "Estimated";
        public static readonly string Planned = "Planned";
        public static readonly string AwaitingApproval = "AwaitingApproval";
        public static readonly string Approved = "Approved";
        public static readonly string Working = "Working";
        public static readonly string Finished = "Finished";
        public static readonly string Testing = "Testing";
        public static readonly string Tested = "Tested";
        public static readonly string StandBy = "StandBy";
        public static readonly string Cancelled = "Cancelled";
        public static readonly string Delivered = "Delivered";


    }
}
