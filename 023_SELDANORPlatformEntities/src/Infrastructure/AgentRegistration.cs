namespace SELDANOR.Platform.Entities.Infrastructure
{
    public class AgentRegistration
    {
    }
}
