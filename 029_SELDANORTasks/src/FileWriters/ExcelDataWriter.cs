/*
 * Builds a new workbook on each Write, with the format chosen by the destination's extension. It
 * puts an optional header row and then one row per data row on a single default-named sheet, and
 * saves the workbook over the destination file. Column types come from request.Columns by
 * position, so numeric cells appear only for Decimal or Int32 columns whose text parses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using SELDANOR.Tasks.Entities;

namespace SELDANOR.Tasks.FileWriters
{
    /// <summary>
    /// Writes rows to one Excel sheet (.xlsx, or .xls by extension), numbers as numbers.
    /// </summary>
    public class ExcelDataWriter
    {
        private readonly ImportDataRequest request;
        private readonly string destinationFile;

        public ExcelDataWriter(ImportDataRequest request, string destinationFile)
        {
            this.request = request;
            this.destinationFile = destinationFile;
        }

        public void Write(List<Entities.DataRow> rows, Entities.DataRow header)
        {
            // Only ".xls", in any letter case, gives the binary format; every other extension gets
            // .xlsx.
            IWorkbook workbook = Path.GetExtension(destinationFile).Equals(".xls", StringComparison.OrdinalIgnoreCase) ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet(Constants.Defaults.DATA_SHEET_NAME);

            int rowIndex = 0;
            // Without a header, the data starts at row 0.
            if (header != null && header.Values != null)
            {
                IRow headerRow = sheet.CreateRow(rowIndex++);
                for (int i = 0; i < header.Values.Length; i++)
                {
                    headerRow.CreateCell(i).SetCellValue(header.Values[i]);
                }
            }

            foreach (var row in rows)
            {
                IRow excelRow = sheet.CreateRow(rowIndex++);
                for (int i = 0; row.Values != null && i < row.Values.Length; i++)
                {
                    ICell cell = excelRow.CreateCell(i);
                    var value = row.Values[i];
                    // Cells past the configured columns are treated as String and stay text.
                    var type = request.Columns != null && i < request.Columns.Count ? request.Columns[i].Type : DbType.String;
                    double number;
                    // NumberStyles.Any with the invariant culture reads "1,234.50" as 1234.5; text
                    // that fails to parse is written as a string.
                    if ((type == DbType.Decimal || type == DbType.Int32) && double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out number))
                    {
                        cell.SetCellValue(number);
                    }
                    else
                    {
                        cell.SetCellValue(value);
                    }
                }
            }

            // GetFullPath gives a bare file name such as "out.xlsx" the working directory, so
            // CreateDirectory never gets an empty path.
            var directory = Path.GetDirectoryName(Path.GetFullPath(destinationFile));
            Directory.CreateDirectory(directory);
            using (var stream = new FileStream(destinationFile, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(stream);
            }
        }
    }
}
