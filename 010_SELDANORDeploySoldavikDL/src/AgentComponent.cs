/*
 * Links one agent to one component through AgentId and ComponentId, together with the version and
 * the root and relative paths where it is deployed. CommandBatchesSteps holds the command steps
 * that have been sent to this pairing.
 */
namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    using System.Collections.Generic;
    
    public partial class AgentComponent
    {
        public AgentComponent()
        {
            this.CommandBatchesSteps = new HashSet<CommandBatchesStep>();
        }
    
        public System.Guid Id { get; set; }
        public System.Guid AgentId { get; set; }
        public System.Guid ComponentId { get; set; }
        public string Version { get; set; }
        public string DeployRelativePath { get; set; }
        public bool IsActive { get; set; }
        public string DeployRootPath { get; set; }
    
        public virtual Agent Agent { get; set; }
        public virtual Component Component { get; set; }
        public virtual ICollection<CommandBatchesStep> CommandBatchesSteps { get; set; }
    }
}
