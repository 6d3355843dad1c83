/*
 * Stores one command that is sent to agents, with its time added and a Data field.
 * AddNewCommandBatch fills Data with JSON.
 */
namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    using System.Collections.Generic;
    
    public partial class CommandBatch
    {
        public CommandBatch()
        {
            this.CommandBatchesSteps = new HashSet<CommandBatchesStep>();
        }
    
        public System.Guid Id { get; set; }
        public System.DateTime DateAdded { get; set; }
        public string Command { get; set; }
        public string Data { get; set; }
    
        public virtual ICollection<CommandBatchesStep> CommandBatchesSteps { get; set; }
    }
}
