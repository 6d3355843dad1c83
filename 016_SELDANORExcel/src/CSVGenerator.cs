using System.IO;
using SELDANOR.Excel.Entities;

namespace SELDANOR.Excel
{
    public class CSVGenerator
    {
        public string Generate(ExcelTemplateSheet[] excelDoc, string filePath, char separator = ',')
        {
            var sheet = excelDoc[0];
            var csvData = string.Empty;

            for (var i = 0; i < sheet.Header.Length; i++)
            {
                csvData += sheet.Header[i]?.Value ?? string.Empty;
                if (i != sheet.Header.Length - 1)
                    csvData += separator;
            }
            csvData += System.Environment.NewLine;

            if (sheet.Rows != null)
            {
                for (var i = 0; i < sheet.Rows.Count; i++)
                {
                    for (var j = 0; j < sheet.Rows[i].Length; j++)
                    {
                        csvData += sheet.Rows[i][j]?.Value ?? string.Empty;
                        if (j != sheet.Rows[i].Length - 1)
                            csvData += separator;
                    }
                    csvData += System.Environment.NewLine;
                }
            }

            File.WriteAllText(filePath, csvData);

            return filePath;
        }
    }
}
