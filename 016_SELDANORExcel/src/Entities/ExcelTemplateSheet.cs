/*
 * Groups a sheet name, one header row of cells and a list of data rows.
 */
using System.Collections.Generic;

namespace SELDANOR.Excel.Entities
{
    public class ExcelTemplateSheet
    {
        public string SheetName { get; set; }
        public ExcelCell[] Header { get; set; }
        public List<ExcelCell[]> Rows { get; set; }
    }
}
