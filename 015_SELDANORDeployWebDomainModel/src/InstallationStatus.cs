namespace SELDANOR.Deploy.Web.DomainModel {
    public enum InstallationStatus {
        Queued = 0,
        Installing = 1,
        Failed = 2,
        Success = 3,
        PartialSuccess = 4,
        None = 5,
        Skipped = 6,
        Scheduled = 7,
        // Names the DAL/BL use for the stored values (same numbering as Platform.Entities.Deployment.InstallationStatus)
        Ordered = Queued,
        Inprogress = Installing,
        CompletedUnsuccessfull = Failed,
        CompletedSuccessfull = Success,
        Completed = Success,
        Unknown = None
    }
}
