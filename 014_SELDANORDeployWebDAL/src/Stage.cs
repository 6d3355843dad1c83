/*
 * Entity for a deployment stage with a name, an Order used to sort stages, a Branch and the
 * environments that belong to it. The constructor starts that collection empty.
 */
using System;
using System.Collections.Generic;


namespace SELDANOR.Deploy.Web.DAL
{
    public class Stage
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
