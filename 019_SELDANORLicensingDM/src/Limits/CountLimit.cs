/*
 * A limit on the number of seats (users, companies ...) that may be occupied; MaxValue 0 or less
 * means unlimited. Tenants holds the seats occupied now.
 */
using System.Collections.Generic;

namespace SELDANOR.Licensing.DM.Limits
{
    public class CountLimit : Limit
    {
        public int MaxValue { get; set; }

        public List<LimitTenant> Tenants { get; set; }

        public CountLimit(string id, string name, int maxValue) : base(id, name)
        {
            Type = LimitTypes.Count;
            MaxValue = maxValue;
            Tenants = new List<LimitTenant>();
        }
    }
}
