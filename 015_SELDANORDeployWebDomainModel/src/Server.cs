/*
 * A server with a name and IP, its agent and agent component, a component version, an environment
 * id, a list of environments, and flags for online and agent-active.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class Server {
        public int Id { get; set; }
        public string Name { get; set; }
        public string IP { get; set; }
        public Guid AgentId { get; set; }
        public Guid AgentComponentId { get; set; }
        public string ComponentVersion { get; set; }
        public Guid EnvironmentId { get; set; }
        public List<Environment> Environments { get; set; }
        public Version CalraliaVersion { get; set; }
        public bool IsOnline { get; set; }
        public bool IsAgentActive { get; set; }
    }
}
