/*
 * Turns query results into rows of one .xlsx sheet and is called once per result batch. The first
 * call creates the workbook and sheet, reopening the existing file when a task sheet is given so
 * that sheets already in it are kept. Later calls reuse them through the shared workbook, sheet
 * and rowNumber fields. Each call writes a header row plus data rows, taken from either a
 * paginated model or a SqlDataReader, then saves the whole workbook to the output path.
 */
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using SELDANOR.Tasks.ViewClasses;

namespace SELDANOR.Tasks.Export.Exporters
{
    /// <summary>
    /// Writes the exported rows to an .xlsx sheet (named after the task sheet, each sheet of a workbook in turn).
    /// </summary>
    public class XlsxExporter : BaseExporter
    {
        private IWorkbook workbook;
        private ISheet sheet;
        /// <summary>
        /// Next free row index on the sheet, kept across calls: two calls of three rows each fill
        /// rows 0–3 and 4–7, and each batch starts with its own header.
        /// </summary>
        private int rowNumber;

        public XlsxExporter(ExportStoredProcedureResultsRequest request, TaskSheet taskSheet) : base(request, taskSheet)
        {
        }

        public override void ReadRow(SqlDataReader reader, PaginatedViewResultModel paginatedViewResultModel = null)
        {
            if (workbook == null)
            {
                // Without a task sheet, an existing file is replaced by a new workbook.
                if (File.Exists(Request.Output.FilePath) && TaskSheet != null)
                {
                    using (var input = File.OpenRead(Request.Output.FilePath))
                    {
                        workbook = new XSSFWorkbook(input);
                    }
                }
                else
                {
                    workbook = new XSSFWorkbook();
                }
                sheet = workbook.CreateSheet(TaskSheet != null && !string.IsNullOrWhiteSpace(TaskSheet.Name) ? TaskSheet.Name : Constants.Defaults.DATA_SHEET_NAME);
            }

            if (paginatedViewResultModel != null)
            {
                var header = sheet.CreateRow(rowNumber++);
                int col = 0;
                foreach (var column in paginatedViewResultModel.Header)
                {
                    header.CreateCell(col++).SetCellValue(column.ColumnName);
                }
                foreach (object[] dataRow in paginatedViewResultModel.Data)
                {
                    var row = sheet.CreateRow(rowNumber++);
                    for (int j = 0; j < dataRow.Length; j++)
                    {
                        row.CreateCell(j).SetCellValue(dataRow[j] == null ? string.Empty : dataRow[j].ToString());
                    }
                }
            }
            else if (reader != null && reader.FieldCount > 0)
            {
                var table = new DataTable();
                table.Load(reader);
                var header = sheet.CreateRow(rowNumber++);
                // Configured names and column settings are used only when their count equals the
                // result's column count; 5 configured columns against 4 returned falls back to the
                // database column names.
                bool named = Request.Output.Columns != null && Request.Output.Columns.Count == table.Columns.Count;
                for (int j = 0; j < table.Columns.Count; j++)
                {
                    header.CreateCell(j).SetCellValue(named ? Request.Output.Columns[j].Name : table.Columns[j].ColumnName);
                }
                foreach (System.Data.DataRow dataRow in table.Rows)
                {
                    var row = sheet.CreateRow(rowNumber++);
                    for (int j = 0; j < table.Columns.Count; j++)
                    {
                        // Each value goes through ValuePostProcessor by its CLR type name (e.g.
                        // "Decimal") and is written as text; DBNull becomes an empty string.
                        var value = ValuePostProcessor.ProcessValue(table.Columns[j].DataType.Name, Request.FormatSettings, dataRow[j].ToString(), named ? Request.Output.Columns[j].ColumnSettings : null);
                        row.CreateCell(j).SetCellValue(value);
                    }
                    SendPercentage(rowPercentage);
                    GetRowPercentage(table.Rows.Count);
                }
            }
            else
            {
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Request.Output.FilePath));
            // FileMode.Create truncates the file, so every call rewrites the whole workbook,
            // earlier batches included.
            using (var output = new FileStream(Request.Output.FilePath, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(output);
            }
        }

        public override void ReadTemplate(XmlDocument template)
        {
        }
    }
}
