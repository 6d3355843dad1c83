namespace SELDANOR.Platform.Entities.SQL
{
    public class Database
    {
    }
}
