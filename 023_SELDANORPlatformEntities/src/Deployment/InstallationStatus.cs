namespace SELDANOR.Platform.Entities.Deployment
{
    public enum InstallationStatus
    {
        Queued,
        Installing,
        Failed,
        Success,
        PartialSuccess,
        None,
        Skipped
    }
}
