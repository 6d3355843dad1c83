/*
 * The limits of an application or domain, keyed by limit code (codes are compared as written).
 */
using System.Collections.Generic;

namespace SELDANOR.Licensing.DM.Limits
{
    public class LimitsRepository : Dictionary<string, Limit>
    {
    }
}
