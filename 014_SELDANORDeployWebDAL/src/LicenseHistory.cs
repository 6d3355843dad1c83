/*
 * Plain entity recording a dated license history entry, with an integer Name and free-text
 * Details.
 */
using System;

namespace SELDANOR.Deploy.Web.DAL
{
    public class LicenseHistory
    {
        public int Id { get; set; }
        public System.DateTime Date { get; set; }
        public int Name { get; set; }
        public string Details { get; set; }
    }
}
