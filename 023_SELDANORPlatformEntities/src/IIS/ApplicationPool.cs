namespace SELDANOR.Platform.Entities.IIS
{
    public class ApplicationPool
    {
    }
}
