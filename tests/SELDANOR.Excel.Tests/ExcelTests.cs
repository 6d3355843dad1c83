/*
 * Exercises the Excel helpers on temporary files that are never deleted. ExcelGenerator writes
 * workbooks from template sheets, the OpenXML SDK validator checks them, and ExcelReader maps rows
 * back onto LogRow by column index. Further cases cover list validation drawn from another sheet,
 * CSV quoting, reading workbooks built directly with NPOI, a failing conversion and sheet-name
 * sanitising.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Validation;
using NPOI.XSSF.UserModel;
using SELDANOR.Excel;
using SELDANOR.Excel.Entities;
using Xunit;

namespace SELDANOR.Excel.Tests
{
    /// <summary>
    /// ExcelReader fills each property from the column index in its ExcelColumn attribute, so
    /// column 1 must convert to int.
    /// </summary>
    public class LogRow
    {
        [ExcelColumn(0)] public string Component { get; set; }
        [ExcelColumn(1)] public int Duration { get; set; }
        [ExcelColumn(2)] public string Status { get; set; }
    }

    public class ExcelTests
    {
        private static string TempFile(string ext)
        {
            return Path.Combine(Path.GetTempPath(), "seldanor-excel-" + System.Guid.NewGuid().ToString("N") + ext);
        }

        private static ExcelCell C(string value, int? style = null)
        {
            return new ExcelCell { Value = value, StyleIndex = style };
        }

        private static ExcelTemplateSheet LogSheet()
        {
            // The first data row holds a comma and quotes for the CSV escaping check. The null
            // cells check that a missing value becomes an empty field or a null property.
            return new ExcelTemplateSheet
            {
                SheetName = "Installation logs",
                Header = new[] { C("Component"), C("Duration"), C(null) },
                Rows = new List<ExcelCell[]>
                {
                    new[] { C("Web, \"api\""), C("12"), C("ok", 8) },
                    new[] { C("Database"), C("7"), C(null, 7) }
                }
            };
        }

        /// <summary>
        /// An empty result means the validator found no schema errors.
        /// </summary>
        private static List<ValidationErrorInfo> Validate(string path)
        {
            using (var doc = SpreadsheetDocument.Open(path, false))
                return new OpenXmlValidator().Validate(doc).ToList();
        }

        [Fact]
        public void GeneratedWorkbook_IsValid_AndReadsBackIntoObjects()
        {
            var path = TempFile(".xlsx");
            new ExcelGenerator().Generate(new[] { LogSheet() }, path, fixSize: true);

            Assert.Empty(Validate(path));
            // startAtRow 1 skips the header row, leaving one object per template row.
            var rows = new ExcelReader(new MemoryStream()).ReadFile<LogRow>(path, startAtRow: 1).ToList();
            Assert.Equal(2, rows.Count);
            Assert.Equal("Web, \"api\"", rows[0].Component);
            Assert.Equal(12, rows[0].Duration);
            Assert.Equal("ok", rows[0].Status);
            Assert.Equal(7, rows[1].Duration);
        }

        [Fact]
        public void CreateValidation_GoesOnTheDestinationSheet_AndAddsNothingWithoutSourceValues()
        {
            var path = TempFile(".xlsx");
            var logs = LogSheet();
            var statuses = new ExcelTemplateSheet
            {
                SheetName = "Statuses",
                Header = new[] { C("Status") },
                Rows = new List<ExcelCell[]> { new[] { C("ok") }, new[] { C("") }, new[] { C("failed") } }
            };
            var empty = new ExcelTemplateSheet { SheetName = "Empty", Header = new[] { C("Status") }, Rows = new List<ExcelCell[]>() };
            var generator = new ExcelGenerator();
            generator.Generate(new[] { statuses, logs, empty }, path);

            // The first call uses a source sheet with no data rows and is expected to add nothing,
            // so only one DataValidation exists afterwards.
            generator.CreateValidation(path, logs, "C", empty, "A", 0);
            generator.CreateValidation(path, logs, "C", statuses, "A", 0);

            Assert.Empty(Validate(path));
            using (var doc = SpreadsheetDocument.Open(path, false))
            {
                var sheet = doc.WorkbookPart.Workbook.Descendants<Sheet>().Single(s => s.Name == "Installation logs");
                var part = (WorksheetPart)doc.WorkbookPart.GetPartById(sheet.Id);
                var validation = part.Worksheet.Descendants<DataValidation>().Single();
                // The range covers rows 2 to 4: row 1 is the header, and the empty status cell
                // still counts, so the range spans all three data rows.
                Assert.Equal("'Statuses'!$A$2:$A$4", validation.Formula1.Text);
                Assert.Equal(1, doc.WorkbookPart.WorksheetParts.Count(p => p.Worksheet.Descendants<DataValidations>().Any()));
            }
        }

        [Fact]
        public void Csv_QuotesFieldsWithSeparatorsAndQuotes()
        {
            var path = TempFile(".csv");
            new CSVGenerator().Generate(new[] { LogSheet() }, path);

            var lines = File.ReadAllLines(path);
            // The header's null third cell becomes an empty trailing field.
            Assert.Equal("Component,Duration,", lines[0]);
            // A field holding a separator or a quote is quoted, with its inner quotes doubled.
            Assert.Equal("\"Web, \"\"api\"\"\",12,ok", lines[1]);
            Assert.Equal("Database,7,", lines[2]);
        }

        [Fact]
        public void ReadFile_ReadsTypedCellsOfEverySheet()
        {
            var path = TempFile(".xlsx");
            using (var wb = new XSSFWorkbook())
            {
                // Two sheets check that reading continues past the first. The numeric 42 must map
                // to int, and the missing third column leaves Status null.
                foreach (var name in new[] { "A", "B" })
                {
                    var sheet = wb.CreateSheet(name);
                    var header = sheet.CreateRow(0);
                    header.CreateCell(0).SetCellValue("Component");
                    header.CreateCell(1).SetCellValue("Duration");
                    var row = sheet.CreateRow(1);
                    row.CreateCell(0).SetCellValue("Service " + name);
                    row.CreateCell(1).SetCellValue(42);
                }
                using (var fs = File.Create(path)) wb.Write(fs);
            }

            var rows = new ExcelReader(new MemoryStream()).ReadFile<LogRow>(path, 1).ToList();

            Assert.Equal(new[] { "Service A", "Service B" }, rows.Select(r => r.Component));
            Assert.All(rows, r => Assert.Equal(42, r.Duration));
            Assert.All(rows, r => Assert.Null(r.Status));
        }

        [Fact]
        public void ReadFile_ThrowsOnARowThatDoesNotFitTheType()
        {
            var path = TempFile(".xlsx");
            using (var wb = new XSSFWorkbook())
            {
                var row = wb.CreateSheet("A").CreateRow(1);
                row.CreateCell(0).SetCellValue("Service");
                row.CreateCell(1).SetCellValue("12 s");
                using (var fs = File.Create(path)) wb.Write(fs);
            }

            // ToList enumerates inside the lambda, so a failure during deferred reading is also
            // caught; "12 s" cannot become the int Duration.
            Assert.ThrowsAny<Newtonsoft.Json.JsonException>(() => new ExcelReader(new MemoryStream()).ReadFile<LogRow>(path, 1).ToList());
        }

        [Fact]
        public void MakeValidExcelSheetName_GivesANameASheetCanBeCreatedWith()
        {
            // The input has a colon, a slash and brackets, which sheet names forbid, and it
            // exceeds the 31-character limit; CreateSheet must keep the result unchanged.
            var name = Helper.MakeValidExcelSheetName("Installation logs: HR/Payroll 2024-05-01 [failed]");

            using (var wb = new XSSFWorkbook())
                Assert.Equal(name, wb.CreateSheet(name).SheetName);
            Assert.StartsWith("Installation logs_ HR_Payroll", name);
        }
    }
}
