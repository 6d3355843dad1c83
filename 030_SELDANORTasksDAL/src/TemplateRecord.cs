/*
 * Link entity pairing one Template with one Record. It keeps both ids beside the matching
 * navigation properties.
 */
using System;

namespace SELDANOR.Tasks.DAL
{
    public class TemplateRecord
    {
        public System.Guid Id { get; set; }
        public System.Guid TemplateId { get; set; }
        public System.Guid RecordId { get; set; }
    
        public virtual Record Record { get; set; }
        public virtual Template Template { get; set; }
    }
}
