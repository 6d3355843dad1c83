/*
 * Holds one log message of an agent installation run, with its date, an integer Type, free-text
 * Tags and a long Id.
 */
namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    
    public partial class AgentInstallationComponentsLog
    {
        public long Id { get; set; }
        public System.Guid AgentInstallationComponentId { get; set; }
        public System.DateTime Date { get; set; }
        public string Message { get; set; }
        public int Type { get; set; }
        public string Tags { get; set; }
    
        public virtual AgentInstallationComponent AgentInstallationComponent { get; set; }
    }
}
