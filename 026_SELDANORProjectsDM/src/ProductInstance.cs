/*
 * Describes one installed product by its version, its product, client and environment Guids and a
 * free-text detail, plus lists of updates, server details and domains.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Projects.DM
{
    public class ProductInstance
    {
        public string Version { get; set; }
        public Guid ProductId { get; set; }
        public Guid ClientId { get; set; }
        public string InstanceDetail { get; set; }
        public Guid EnvironmentId { get; set; }
        /// <summary>
        /// The three lists start null, not empty, until assigned.
        /// </summary>
        public List<ProductUpdate> ProductUpdates { get; set; }
        public List<ProductInstanceDetail> ProductInstanceDetails { get; set; }
        public List<ProductInstanceDomain> Domains { get; set; }
    }
}
