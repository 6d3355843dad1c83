/*
 * Lifecycle states of a build task, with None as the default value 0.
 */
namespace SELDANOR.Platform.Entities.Build
{
    public enum BuildStates
    {
        None = 0,
        Queued = 1,
        Skipped = 2,
        Building = 3,
        Built = 4,
        Failed = 5,
        CancellationPending = 6,
        Cancelled = 7
    }
}
