/*
 * Records one installation component run on one agent, linked by AgentId and
 * InstallationComponentId, with its version, start time, optional end time, success flag and log
 * entries. EndDate is nullable while StartDate is not. The constructor starts the log collection
 * empty.
 */
namespace SELDANOR.Deploy.Web.DAL
{
    using System;
    using System.Collections.Generic;
    
    public class AgentInstallationComponent
    {
        public AgentInstallationComponent()
        {
            this.AgentInstallationComponentsLogs = new HashSet<AgentInstallationComponentsLog>();
        }
    
        public System.Guid Id { get; set; }
        public System.Guid AgentId { get; set; }
        public System.Guid InstallationComponentId { get; set; }
        public string CurrentVersion { get; set; }
        public System.DateTime StartDate { get; set; }
        public Nullable<System.DateTime> EndDate { get; set; }
        public bool Success { get; set; }
    
        public virtual Agent Agent { get; set; }
        public virtual ICollection<AgentInstallationComponentsLog> AgentInstallationComponentsLogs { get; set; }
        public virtual InstallationComponent InstallationComponent { get; set; }
    }
}
