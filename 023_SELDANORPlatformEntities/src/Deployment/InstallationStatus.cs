namespace SELDANOR.Platform.Entities.Deployment
{
    /// <summary>
    /// Stored as short in Installations.Status / InstallationComponentItems.Status and read by the Deploy web
    /// (015 DomainModel.InstallationStatus has the same numbers); the other names are the callers' names for the same states.
    /// </summary>
    public enum InstallationStatus
    {
        Queued = 0,
        Installing = 1,
        Failed = 2,
        Success = 3,
        PartialSuccess = 4,
        None = 5,
        Skipped = 6,
        Scheduled = 7,

        Pending = Queued,
        Ordered = Queued,
        InProgress = Installing,
        Inprogress = Installing,
        Error = Failed,
        CompletedUnsuccessfull = Failed,
        Successful = Success,
        Finished = Success,
        Completed = Success,
        CompletedSuccessfull = Success,
        SuccessfulWithWarnings = PartialSuccess,
        Warning = PartialSuccess,
        Unknown = None
    }
}
