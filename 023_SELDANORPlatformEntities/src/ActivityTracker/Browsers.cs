/*
 * Browser kinds numbered from 1, so an unset Browser property holds 0, which matches no member.
 */
namespace SELDANOR.Platform.Entities.ActivityTracker
{
    public enum Browsers
    {
        Chrome = 1,
        Firefox = 2,

        Opera = 3,

        InternetExplorer = 4,

        Edge = 5

    }
}
