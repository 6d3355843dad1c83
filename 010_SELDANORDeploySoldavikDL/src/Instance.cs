/*
 * Entity for one instance: its login details, how many days databases are kept, whether databases
 * may be added, local and link-server settings, and a Power BI gateway id. It belongs to an
 * InstanceServer and holds the company databases placed on it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    
    public partial class Instance
    {
        public Instance()
        {
            // Starts the collection empty so code can add databases to a new instance without a
            // null check.
            this.CompanyDatabases = new HashSet<CompanyDatabas>();
        }
    
        public System.Guid Id { get; set; }
        public string Name { get; set; }
        public System.Guid ServerId { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public int NoDaysKeepDatabase { get; set; }
        public bool AllowAddDatabases { get; set; }
        /// <summary>
        /// Nullable, so a stored null stays distinct from false.
        /// </summary>
        public Nullable<bool> IsLocal { get; set; }
        public string MasterLinkServer { get; set; }
        public string LinkServer { get; set; }
        public string ServerName { get; set; }
        public string GatewayIdPowerBI { get; set; }
    
        public virtual ICollection<CompanyDatabas> CompanyDatabases { get; set; }
        public virtual InstanceServer Server { get; set; }
    }
}
