/*
 * A role code and name paired with two integer counts, Limit and Used.
 */
namespace SELDANOR.Projects.DM
{
    public class ProductApplicationRoleLimits
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public int Limit { get; set; }
        public int Used { get; set; }
    }
}
