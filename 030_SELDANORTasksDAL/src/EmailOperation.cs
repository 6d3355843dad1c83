/*
 * Join row linking one Email to one Operation, each through a required Guid key.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    
    public partial class EmailOperation
    {
        public System.Guid Id { get; set; }
        public System.Guid EmailId { get; set; }
        public System.Guid OperationId { get; set; }
    
        public virtual Operation Operation { get; set; }
        public virtual Email Email { get; set; }
    }
}
