/*
 * How a SQL connection authenticates: none, a SQL login or Windows.
 */
namespace SELDANOR.Platform.Entities.SQL
{
    public enum AuthenticationTypes
    {
        None = 0,
        Sql = 1,
        Windows = 2
    }
}
