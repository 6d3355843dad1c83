/*
 * Progress of one database version update, numbered from 1.
 */
namespace SELDANOR.Platform.Entities.Deployment
{
    public enum DatabaseUpdateStatus
    {
        StartingVersion = 1,
        VersionSucces = 2,
        VersionError = 3
    }
}
