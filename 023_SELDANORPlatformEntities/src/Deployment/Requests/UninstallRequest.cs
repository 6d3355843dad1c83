/*
 * Asks an agent to uninstall the component with this id.
 */
using System;

namespace SELDANOR.Platform.Entities.Deployment.Requests
{
    public class UninstallRequest : AgentRequest
    {
        public Guid ComponentId { get; set; }
    }
}
