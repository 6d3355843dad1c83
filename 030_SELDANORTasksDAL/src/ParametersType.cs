/*
 * Parameter-type entity: an Id and a Name, plus its parameters, a collection the constructor
 * starts as an empty HashSet.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Tasks.DAL
{
    public class ParametersType
    {
        public ParametersType()
        {
            this.Parameters = new HashSet<Parameter>();
        }

        public System.Guid Id { get; set; }
        public string Name { get; set; }

        public virtual ICollection<Parameter> Parameters { get; set; }
    }
}
