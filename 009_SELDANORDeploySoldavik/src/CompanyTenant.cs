/*
 * Plain holder for a company's id, name, action and domain, all kept as strings.
 */
using System;

namespace SELDANOR.Deploy.Soldavik
{
    public class CompanyTenant
    {
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }

        public string Action { get; set; }

        public string Domain { get; set; }
    }
}
