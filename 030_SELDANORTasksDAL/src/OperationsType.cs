/*
 * Operation-type entity: an Id and a Name, plus its operations, a collection the constructor
 * starts as an empty HashSet.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Tasks.DAL
{
    public class OperationsType
    {
        public OperationsType()
        {
            this.Operations = new HashSet<Operation>();
        }

        public System.Guid Id { get; set; }
        public string Name { get; set; }

        public virtual ICollection<Operation> Operations { get; set; }
    }
}
