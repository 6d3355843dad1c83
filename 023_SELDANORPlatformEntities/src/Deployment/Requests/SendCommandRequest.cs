/*
 * Sends a named command with untyped data to an agent, tagged with a batch id.
 */
namespace SELDANOR.Platform.Entities.Deployment.Requests
{
    using System;

    public class SendCommandRequest : AgentRequest
    {
        public string Command { get; set; }
        public object Data { get; set; }
        public Guid BatchId { get; set; }
    }
}
