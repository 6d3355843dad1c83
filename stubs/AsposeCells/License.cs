/*
 * Stands in for Aspose.Cells.License (paid library, not used here). The workbooks are read by NPOI
 * (Apache-2.0), which needs no licence: SetLicense reads, checks and unlocks nothing.
 */
using System.IO;

namespace Aspose.Cells
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
        }

        public void SetLicense(string licenseName)
        {
        }
    }
}
