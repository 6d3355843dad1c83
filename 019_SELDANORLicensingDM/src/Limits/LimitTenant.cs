/*
 * One occupied seat of a count limit: the tenant (user or company) id, its user or company name and
 * the last login date as written in the licence file's LocalData.
 */
namespace SELDANOR.Licensing.DM.Limits
{
    public class LimitTenant
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string LastLoginDate { get; set; }
    }
}
