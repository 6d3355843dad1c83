/*
 * A named domain with an external Guid, a generation timestamp and its applications, which carry
 * role limits.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Projects.DM
{
    public class ProductInstanceDomain
    {
        public string Name { get; set; }
        public Guid ExternalId { get; set; }

        public DateTime DateGenerated { get; set; }
        public List<ProductApplication> Applications { get; set; }
    }
}
