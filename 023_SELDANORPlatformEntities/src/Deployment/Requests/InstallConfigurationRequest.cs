/*
 * Asks an agent to install configuration for one component version in an environment.
 */
namespace SELDANOR.Platform.Entities.Deployment.Requests
{
    using System;

    public class InstallConfigurationRequest : AgentRequest
    {
        public Guid AgentComponentInstallationId { get; set; }
        public Guid ComponentId { get; set; }
        public ComponentVersion Version { get; set; }
        public Guid EnvironmentId { get; set; }
    }
}
