namespace SELDANOR.Platform.Entities.Tasks
{
    public class TaskProgress
    {
    }
}
