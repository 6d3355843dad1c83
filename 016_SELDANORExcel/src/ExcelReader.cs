/*
 * Reads every worksheet of a workbook into a list of objects of a chosen type with Aspose.Cells,
 * after a constructor has set the library license. Properties of the type marked with
 * ExcelColumnAttribute give a column-index to property-name map. Each row's mapped cells are
 * written out as a JSON object and deserialized into the type with Newtonsoft.Json.
 */
using Aspose.Cells;
using Newtonsoft.Json;
using SELDANOR.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace SELDANOR.Excel
{

    public class ExcelReader
    {
        private readonly License license;

        public ExcelReader(Stream licenseContent)
        {
            license = new License();
            license.SetLicense(licenseContent);
        }

        public ExcelReader(string licensePath, Assembly licenseAssembly)
        {
            license = new License();
            license.SetLicense(AssemblyHelper.GetAssemblyResourceStream(licensePath, licenseAssembly));
        }

        public ExcelReader(string licenseName)
        {
            license = new License();
            license.SetLicense(licenseName);
        }

        public IEnumerable<T> ReadFile<T>(string fileName, int startAtRow = 0) where T : new()
        {
            List<T> rows = new List<T>();

            var classAttributes = typeof(T).GetCustomAttributes<ExcelColumnAttribute>();

            using (Workbook wb = new Workbook(fileName))
            {

                foreach (Worksheet sheet in wb.Worksheets)
                {
                    Range sheetRange = sheet.Cells.MaxDisplayRange;
                    // These are exclusive end indices, not counts: FirstRow 2 with RowCount 5
                    // gives 7, so rows 2 to 6 are read.
                    int rowCount = sheetRange.FirstRow + sheetRange.RowCount;
                    int columnCount = sheetRange.FirstColumn + sheetRange.ColumnCount;

                    // startAtRow is added to the first used row, so 1 skips the top row of the
                    // used range in every sheet.
                    for (int row = (sheetRange.FirstRow + startAtRow); row < rowCount; row++)
                    {
                        // Sized to the number of mapped properties; entries are filled in column
                        // order, not at the column's index.
                        string[] rowItems = new string[classAttributes.Count];

                        int itemsIndex = 0;
                        for (int column = sheetRange.FirstColumn; column < columnCount; column++)
                        {
                            // Keys are the ColumnIndex values from the attributes, compared with
                            // the sheet's column index.
                            if (classAttributes.TryGetValue(column, out string propertyName))
                            {
                                if (!string.IsNullOrWhiteSpace(propertyName))
                                {
                                    Cell cell = sheet.Cells[row, column];
                                    // JsonConvert.ToString turns the cell value into a JSON
                                    // literal, so text is quoted and escaped and an empty cell
                                    // becomes null.
                                    rowItems[itemsIndex++] = string.Concat("\"", propertyName, "\": ", JsonConvert.ToString(cell.Value));
                                }
                            }
                        }

                        string jsonObject = string.Concat("{", string.Join(",", rowItems), "}");

                        try
                        {
                            rows.Add(JsonConvert.DeserializeObject<T>(jsonObject.ToString()));
                        }
                        catch (Exception) when (Array.TrueForAll(rowItems, item => item == null || item.EndsWith(": null")))
                        {
                            // Only a blank row is skipped; a row whose values do not fit T throws.
                        }
                    }
                }
            }
            return rows;
        }
    }
}
