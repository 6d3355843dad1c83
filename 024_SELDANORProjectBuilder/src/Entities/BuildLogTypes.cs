/*
 * Log severities; BuildLogger sends them as ints, from 0 (None) to 4 (Warning).
 */
namespace SELDANOR.ProjectBuilder.Entities
{
    public enum BuildLogTypes
    {
        None,
        Info,
        Success,
        Error,
        Warning
    }
}
