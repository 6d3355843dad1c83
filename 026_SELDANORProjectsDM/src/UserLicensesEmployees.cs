/*
 * One row of four integer counts for a company, tied to an environment client, domain and
 * application and keyed by the LunaFacturare and AnFacturare integers.
 */
using System;

namespace SELDANOR.Projects.DM
{
    public class UserLicensesEmployees
    {
        public Guid EnvironmentClientId { get; set; }
        public int LunaFacturare { get; set; }
        public int AnFacturare { get; set; }

        public string DomainName { get; set; }
        public Guid CompanyId { get; set; }
        /// <summary>
        /// The company id is kept both as a Guid and as CompanyIdString, and nothing here keeps the
        /// two in step.
        /// </summary>
        public string CompanyIdString { get; set; }
        public string CompanyName { get; set; }
        public string CIF { get; set; }
        public Guid ApplicationId { get; set; }
        /// <summary>
        /// As ints, these counts read as zero when never set.
        /// </summary>
        public int NrAngajati { get; set; }
        public int NrAngajatiNoi { get; set; }
        public int NrColaboratori { get; set; }
        public int NrState { get; set; }
    }
}
