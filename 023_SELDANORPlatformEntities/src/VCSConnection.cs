namespace SELDANOR.Platform.Entities
{
    /// <summary>Version control connection of a build application.</summary>
    public class VCSConnection
    {
    }
}
