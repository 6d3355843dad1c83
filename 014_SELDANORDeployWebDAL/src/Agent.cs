/*
 * Agent row with its name, IP, activity flag and version text, plus its component and
 * installation-component links. The constructor sets both collections to empty sets so new agents
 * can take children without null checks.
 */
namespace SELDANOR.Deploy.Web.DAL
{
    using System;
    using System.Collections.Generic;
    
    public class Agent
    {
        public Agent()
        {
            this.AgentComponents = new HashSet<AgentComponent>();
            this.AgentInstallationComponents = new HashSet<AgentInstallationComponent>();
        }
    
        public System.Guid Id { get; set; }
        public string Name { get; set; }
        public string IP { get; set; }
        public System.DateTime DateCreated { get; set; }
        public bool IsActive { get; set; }
        public string CalraliaVersion { get; set; }
    
        public virtual ICollection<AgentComponent> AgentComponents { get; set; }
        public virtual ICollection<AgentInstallationComponent> AgentInstallationComponents { get; set; }
    }
}
