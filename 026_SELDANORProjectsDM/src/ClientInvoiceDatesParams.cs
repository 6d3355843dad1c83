/*
 * Groups one environment client Guid with a list of per-CIF invoice date entries.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Projects.DM
{
    public class ClientInvoiceDatesParams
    {
        public Guid EnvironmentClientId { get; set; }
        public List<UserLicensesInvoiceDates> CompanyCIFs { get; set; }
    }
}
