/*
 * Entity for a stage with a sort Order and a Branch name, holding its environments in a collection
 * that starts empty.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    
    public partial class Stage
    {
        public Stage()
        {
            this.Environments = new HashSet<Environment>();
        }
    
        public System.Guid Id { get; set; }
        public string Name { get; set; }
        public int Order { get; set; }
        public string Branch { get; set; }
    
        public virtual ICollection<Environment> Environments { get; set; }
    }
}
