/*
 * A per-CIF entry holding three integers, with IsBPO stored as an int, not a bool.
 */
namespace SELDANOR.Projects.DM
{
    public class UserLicensesInvoiceDates
    {
        public string CIF { get; set; }
        public int ZiFacturare { get; set; }
        public int DeltaLunaFacturare { get; set; }

        public int IsBPO { get; set; }
    }
}
