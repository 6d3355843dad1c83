/*
 * Identifies a domain by Guid and name.
 */
using System;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class Domain
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
