/*
 * Entity for a server that hosts instances. Instances holds its Instance rows and starts as an
 * empty set, so new servers can take additions at once.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    
    public partial class InstanceServer
    {
        public InstanceServer()
        {
            this.Instances = new HashSet<Instance>();
        }
    
        public System.Guid Id { get; set; }
        public string Name { get; set; }
        public string IP { get; set; }
        public int Status { get; set; }
    
        public virtual ICollection<Instance> Instances { get; set; }
    }
}
