/*
 * Kinds of solution action, from a project to a build.
 */
namespace SELDANOR.Platform.Entities.Solutions
{
    public enum ActionTypes
    {
        Project = 0,
        Solution = 1,
        DownloadLatest = 2,
        Build = 3
    }
}
