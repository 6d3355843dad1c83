/*
 * Kinds of component; web types get packaging arguments, and the other two get a plain OutputPath
 * build.
 */
namespace SELDANOR.ProjectBuilder.Entities
{
    public enum ComponentTypes
    {
        None,
        WebApplication,
        WebService,
        WindowsService,
        Database
    }
}
