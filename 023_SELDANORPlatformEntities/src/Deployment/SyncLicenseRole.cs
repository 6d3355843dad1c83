/*
 * Gives a role, by code and name, its maximum value and tenant count.
 */
namespace SELDANOR.Platform.Entities.Deployment
{
    public class SyncLicenseRole
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public int MaxValue { get; set; }
        public int NoTenants { get; set; }
    }
}
