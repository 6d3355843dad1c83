/*
 * Wraps a list of product instances; the list is null until set.
 */
using System.Collections.Generic;

namespace SELDANOR.Projects.DM
{
    public class SyncData
    {
        public List<ProductInstance> ProductInstances { get; set; }
    }
}
