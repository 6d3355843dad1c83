/*
 * Join row linking one Operation to one File, with both Guid keys required.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    
    public partial class OperationFile
    {
        public System.Guid Id { get; set; }
        public System.Guid OperationId { get; set; }
        public System.Guid FileId { get; set; }
    
        public virtual File File { get; set; }
        public virtual Operation Operation { get; set; }
    }
}
