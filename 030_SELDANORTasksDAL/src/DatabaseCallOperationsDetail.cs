/*
 * Join row linking one Operation to one DatabaseCall, with both foreign keys required.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    
    public partial class DatabaseCallOperationsDetail
    {
        public System.Guid Id { get; set; }
        public System.Guid OperationId { get; set; }
        public System.Guid DatabaseCallId { get; set; }
    
        public virtual DatabaseCall DatabaseCall { get; set; }
        public virtual Operation Operation { get; set; }
    }
}
