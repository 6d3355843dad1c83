/*
 * Links one Agent to one Component through AgentId and ComponentId, recording the deployed
 * version, root and relative deploy paths, and whether the link is active.
 */
namespace SELDANOR.Deploy.Web.DAL
{
    using System;
    
    public class AgentComponent
    {
        public System.Guid Id { get; set; }
        public System.Guid AgentId { get; set; }
        public System.Guid ComponentId { get; set; }
        public string Version { get; set; }
        public string DeployRelativePath { get; set; }
        public bool IsActive { get; set; }
        public string DeployRootPath { get; set; }
    
        public virtual Agent Agent { get; set; }
        public virtual Component Component { get; set; }
    }
}
