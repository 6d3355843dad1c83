/*
 * An application identified by Guid and name, carrying role limit entries; Limits stays null until
 * assigned.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Projects.DM
{
    public class ProductApplication
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public List<ProductApplicationRoleLimits> Limits { get; set; }
    }
}
