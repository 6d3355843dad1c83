/*
 * Entity for a named task keyed by a Guid, reaching its operations and its parameter links through
 * navigation collections.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Tasks.DAL
{
    public class Task
    {
        public Task()
        {
            // Both collections start as empty sets, so callers can add to a new Task without a
            // null check.
            this.Operations = new HashSet<Operation>();
            this.TaskParameters = new HashSet<TaskParameter>();
        }
    
        public System.Guid Id { get; set; }
        public string Name { get; set; }
    
        public virtual ICollection<Operation> Operations { get; set; }
        public virtual ICollection<TaskParameter> TaskParameters { get; set; }
    }
}
