/*
 * Bundles the rows for one environment client and LunaFacturare/AnFacturare pair, with an IsBPO
 * int and four row lists.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Projects.DM
{
    public class UserLicensesSavingData
    {
        public int IsBPO { get; set; }
        public Guid EnvironmentClientId { get; set; }
        public int LunaFacturare { get; set; }
        public int AnFacturare { get; set; }
        public List<UserLicensesUsers> PlatformUsers { get; set; }
        /// <summary>
        /// The contract lists reuse UserLicensesEmployees and the user lists reuse
        /// UserLicensesUsers, so each row repeats the client, LunaFacturare and AnFacturare values
        /// held here.
        /// </summary>
        public List<UserLicensesEmployees> PlatformContracts { get; set; }
        public List<UserLicensesEmployees> PayrollContracts { get; set; }
        public List<UserLicensesUsers> PayrollUsers { get; set; }
    }
}
