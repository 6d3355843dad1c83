namespace SELDANOR.Platform.Entities.Tasks
{
    public abstract class Task
    {
    }
}
