/*
 * Identifies a company by Guid, name and code.
 */
using System;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class Company
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
    }
}
