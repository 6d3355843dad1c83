/*
 * Link entity pairing one Task with one Parameter; it holds each id next to the matching
 * navigation property.
 */
using System;

namespace SELDANOR.Tasks.DAL
{
    public class TaskParameter
    {
        public System.Guid Id { get; set; }
        public System.Guid TaskId { get; set; }
        public System.Guid ParameterId { get; set; }
    
        public virtual Parameter Parameter { get; set; }
        public virtual Task Task { get; set; }
    }
}
