/*
 * Lists the role limits licensed for one application within a domain.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class SyncLicenseApplication
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public List<SyncLicenseRole> RoleLimits { get; set; }
    }
}
