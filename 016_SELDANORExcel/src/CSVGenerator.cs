/*
 * Writes a sheet to a CSV file: a header line, then each data row, with fields joined by the
 * separator, null cells left empty, fields quoted where needed and every line ending in the
 * platform newline; returns the path it was given.
 */
using System.IO;
using SELDANOR.Excel.Entities;

namespace SELDANOR.Excel
{
    public class CSVGenerator
    {
        public string Generate(ExcelTemplateSheet[] excelDoc, string filePath, char separator = ',')
        {
            // Only the first sheet is written, and an empty array throws.
            var sheet = excelDoc[0];
            var csvData = string.Empty;

            for (var i = 0; i < sheet.Header.Length; i++)
            {
                csvData += Quote(sheet.Header[i]?.Value ?? string.Empty, separator);
                if (i != sheet.Header.Length - 1)
                    csvData += separator;
            }
            csvData += System.Environment.NewLine;

            // With null Rows the file holds only the header line.
            if (sheet.Rows != null)
            {
                for (var i = 0; i < sheet.Rows.Count; i++)
                {
                    for (var j = 0; j < sheet.Rows[i].Length; j++)
                    {
                        csvData += Quote(sheet.Rows[i][j]?.Value ?? string.Empty, separator);
                        if (j != sheet.Rows[i].Length - 1)
                            csvData += separator;
                    }
                    csvData += System.Environment.NewLine;
                }
            }

            // Any file already at the path is overwritten.
            File.WriteAllText(filePath, csvData);

            return filePath;
        }

        // A field holding the separator, a quote or a line break is quoted, its quotes doubled (RFC 4180).
        private static string Quote(string value, char separator)
        {
            if (value.IndexOf(separator) < 0 && value.IndexOfAny(new[] { '"', '\r', '\n' }) < 0)
                return value;
            // With ',' as separator, a"b,c becomes "a""b,c".
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
