namespace SELDANOR.Platform.Entities.ActivityTracker
{
    public class InstalledProgram
    {
    }
}
