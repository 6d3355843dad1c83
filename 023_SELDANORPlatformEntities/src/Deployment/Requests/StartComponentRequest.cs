/*
 * Asks an agent to start one component of an installation.
 */
using System;

namespace SELDANOR.Platform.Entities.Deployment.Requests
{
    public class StartComponentRequest : AgentRequest
    {
        public Guid AgentComponentInstallationId { get; set; }
        public Guid ComponentId { get; set; }
    }
}
