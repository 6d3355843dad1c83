/*
 * Carries a named command and untyped data for one environment, and unlike SendCommandRequest it
 * is not an AgentRequest.
 */
using System;

namespace SELDANOR.Platform.Entities.Deployment.Requests
{
    public class CommandRequest
    {
        public Guid EnvironmentId { get; set; }
        public string Command { get; set; }
        public object Data { get; set; }
    }
}
