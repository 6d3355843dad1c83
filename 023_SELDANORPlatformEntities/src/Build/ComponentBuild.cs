namespace SELDANOR.Platform.Entities.Build
{
    public class ComponentBuild
    {
    }
}
