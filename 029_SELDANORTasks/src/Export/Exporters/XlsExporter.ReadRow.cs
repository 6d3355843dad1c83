/*
 * Loads a whole SQL result set into a DataTable, then starts a new .xls workbook with one sheet
 * named after the task sheet, or the default data sheet name when none is set. It creates the
 * output folder and hands the table to WriteExcel.
 */
using System.Data;
using System.Data.SqlClient;
using System.IO;
using NPOI.HSSF.UserModel;
using SELDANOR.Tasks.ViewClasses;

namespace SELDANOR.Tasks.Export.Exporters
{
    public partial class XlsExporter
    {
        /// <summary>
        /// Reads the result set into a table and writes it to a new .xls workbook.
        /// </summary>
        public override void ReadRow(SqlDataReader reader, PaginatedViewResultModel paginatedViewResultModel = null)
        {
            // With no reader or no columns, nothing is created or written.
            if (reader == null || reader.FieldCount == 0)
            {
                return;
            }

            var table = new DataTable();
            table.Load(reader);

            workbook = new HSSFWorkbook();
            worksheet = workbook.CreateSheet(TaskSheet != null && !string.IsNullOrWhiteSpace(TaskSheet.Name) ? TaskSheet.Name : Constants.Defaults.DATA_SHEET_NAME);
            Directory.CreateDirectory(Path.GetDirectoryName(fileOutput.FilePath));

            WriteExcel(table);
        }
    }
}
