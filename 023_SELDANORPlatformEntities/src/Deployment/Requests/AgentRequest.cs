/*
 * Serves as the base for agent requests, carrying the agent id, connection data, settings, a
 * skip-logging flag and an optional user.
 */
using SELDANOR.Data;

namespace SELDANOR.Platform.Entities.Deployment.Requests
{
    using System;
    using System.Collections.Generic;

    public class AgentRequest
    {
        public Guid Id { get; set; }
        public Guid AgentId { get; set; }
        public ConnectionData ConnectionData { get; set; }
        public Dictionary<string, string> Settings { get; set; }
        public bool SkipLogging { get; set; }
        public int? UserId { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Gives every new request, including each derived type through the implicit base
        /// constructor call, a fresh Guid Id.
        /// </summary>
        public AgentRequest()
        {
            Id = Guid.NewGuid();
        }
    }
}
