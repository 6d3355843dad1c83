/*
 * Shares the environment client, LunaFacturare, AnFacturare, domain, company and application
 * fields of UserLicensesEmployees, but carries NumarUtilizatori, RolUtilizator, EmailUtilizator
 * and NumeUtilizator instead of its four counts.
 */
using System;

namespace SELDANOR.Projects.DM
{
    public class UserLicensesUsers
    {
        public Guid EnvironmentClientId { get; set; }
        public int LunaFacturare { get; set; }
        public int AnFacturare { get; set; }

        public string DomainName { get; set; }
        public Guid CompanyId { get; set; }
        /// <summary>
        /// CompanyIdString sits beside the Guid CompanyId, and no code here keeps them consistent.
        /// </summary>
        public string CompanyIdString { get; set; }
        public string CompanyName { get; set; }
        public string CIF { get; set; }
        public Guid ApplicationId { get; set; }
        public int NumarUtilizatori { get; set; }
        public string RolUtilizator { get; set; }
        public string EmailUtilizator { get; set; }
        public string NumeUtilizator { get; set; }
    }
}
