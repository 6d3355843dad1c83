/*
 * Records one command batch that was sent to one agent component. DateReceived and Error are left
 * unset when the step is created, and BatchId links the step to its CommandBatch.
 */
namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    
    public partial class CommandBatchesStep
    {
        public System.Guid Id { get; set; }
        public System.Guid AgentComponentId { get; set; }
        public System.DateTime DateSent { get; set; }
        public Nullable<System.DateTime> DateReceived { get; set; }
        public string Error { get; set; }
        public System.Guid BatchId { get; set; }
    
        public virtual AgentComponent AgentComponent { get; set; }
        public virtual CommandBatch CommandBatch { get; set; }
    }
}
