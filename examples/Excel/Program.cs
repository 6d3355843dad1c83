// Example of SELDANOR.Excel (016): writes an installation log as .xlsx (as the deploy master's
// PackageInstaller does) and as CSV beside it, then reads the sheet back into objects with ExcelReader.
// Usage: Excel.exe <out.xlsx>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELDANOR.Excel;
using SELDANOR.Excel.Entities;

/// <summary>
/// Each property is bound to a column index, from 0 to 2, which matches the order of the cells
/// written for each row below, so reading the sheet back fills Component, Duration and Status.
/// </summary>
public class LogRow
{
    [ExcelColumn(0)] public string Component { get; set; }
    [ExcelColumn(1)] public int Duration { get; set; }
    [ExcelColumn(2)] public string Status { get; set; }
}

class Program
{
    static int Main(string[] args)
    {
        // The path is made absolute, so the printed path and the CSV path derived from it are
        // absolute too.
        var path = Path.GetFullPath(args.Length > 0 ? args[0] : "example.xlsx");
        var logs = new[]
        {
            new LogRow { Component = "Web", Duration = 12, Status = "Success" },
            new LogRow { Component = "Database", Duration = 7, Status = "Error" }
        };

        // The header cells are written before the data rows; Duration is stored as text through
        // ToString, and only the Status cell gets a style index, chosen by whether the status is
        // "Error".
        var sheet = new ExcelTemplateSheet
        {
            SheetName = "Installation logs",
            Header = new[] { new ExcelCell { Value = "Component" }, new ExcelCell { Value = "Duration" }, new ExcelCell { Value = "Status" } },
            Rows = logs.Select(l => new[]
            {
                new ExcelCell { Value = l.Component },
                new ExcelCell { Value = l.Duration.ToString() },
                new ExcelCell { Value = l.Status, StyleIndex = l.Status == "Error" ? 7 : 8 }
            }).ToList()
        };
        new ExcelGenerator().Generate(new[] { sheet }, path, fixSize: true);
        Console.WriteLine("Wrote {0}", path);

        // For example, out.xlsx becomes out.csv in the same folder.
        var csv = Path.ChangeExtension(path, ".csv");
        new CSVGenerator().Generate(new[] { sheet }, csv);
        Console.WriteLine("Wrote {0}:{1}{2}", csv, Environment.NewLine, File.ReadAllText(csv));

        // Reading starts at row 1, which passes over the header row written first.
        foreach (var row in new ExcelReader(new MemoryStream()).ReadFile<LogRow>(path, startAtRow: 1))
            Console.WriteLine("Read back: {0} {1}s {2}", row.Component, row.Duration, row.Status);
        return 0;
    }
}
