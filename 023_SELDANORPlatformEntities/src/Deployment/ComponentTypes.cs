/*
 * Kinds of deployable component, with None as 0 for an unset value.
 */
namespace SELDANOR.Platform.Entities.Deployment
{
    public enum ComponentTypes
    {
        None = 0,
        WebApplication = 1,
        WebService = 2,
        WindowsService = 3,
        Database = 4,
        ApplicationSourceCode = 5,
        HarmonizedApplicationVersion = 6
    }
}
