namespace SELDANOR.Platform.Entities.APM
{
    public class ServerMetrics
    {
    }
}
