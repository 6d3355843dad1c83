/*
 * Join row linking one File to one Column, with both Guid keys required.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    
    public partial class FileColumn
    {
        public System.Guid Id { get; set; }
        public System.Guid FileId { get; set; }
        public System.Guid ColumnId { get; set; }
    
        public virtual Column Column { get; set; }
        public virtual File File { get; set; }
    }
}
