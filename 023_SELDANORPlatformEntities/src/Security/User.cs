namespace SELDANOR.Platform.Entities.Security
{
    public class User
    {
    }
}
