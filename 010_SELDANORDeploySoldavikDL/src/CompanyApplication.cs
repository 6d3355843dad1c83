/*
 * Entity linking one company to one application. Databases and user accesses hang off this link,
 * and the constructor starts both collections empty so items can be added right away.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Deploy.Soldavik.DL
{
    public class CompanyApplication
    {
        public CompanyApplication()
        {
            this.CompanyDatabases = new HashSet<CompanyDatabas>();
            this.UserApplicationsAccesses = new HashSet<UserApplicationsAccess>();
        }

        public System.Guid Id { get; set; }
        public System.Guid CompanyId { get; set; }
        public System.Guid ApplicationId { get; set; }

        public virtual Application Application { get; set; }
        public virtual Company Company { get; set; }
        public virtual ICollection<CompanyDatabas> CompanyDatabases { get; set; }
        public virtual ICollection<UserApplicationsAccess> UserApplicationsAccesses { get; set; }
    }
}
