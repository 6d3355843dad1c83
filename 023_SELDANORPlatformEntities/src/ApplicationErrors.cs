namespace SELDANOR.Platform.Entities
{
    /// <summary>Application errors sent to the platform APM service (WCF parameter only).</summary>
    public class ApplicationErrors
    {
    }
}
