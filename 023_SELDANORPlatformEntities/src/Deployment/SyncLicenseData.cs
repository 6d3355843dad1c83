/*
 * Roots the synced license tree for one client environment and hardware id, in which domains hold
 * applications and applications hold role limits.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class SyncLicenseData
    {
        public Guid ClientId { get; set; }
        public Guid EnvironmentId { get; set; }
        public string HardwareId { get; set; }
        public DateTime DateGenerated { get; set; }
        public List<SyncLicenseDomain> Domains { get; set; }
    }
}
