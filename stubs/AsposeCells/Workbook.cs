/*
 * Stands in for Aspose.Cells.Workbook and Aspose.Cells.Worksheet (paid library, not used here):
 * opens an .xlsx or .xls file with NPOI and lists its worksheets in workbook order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
    public class Workbook : IDisposable
    {
        private readonly IWorkbook workbook;

        public List<Worksheet> Worksheets { get; private set; }

        public Workbook(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                workbook = WorkbookFactory.Create(stream);
            }
            Worksheets = new List<Worksheet>();
            for (int i = 0; i < workbook.NumberOfSheets; i++)
            {
                Worksheets.Add(new Worksheet(workbook.GetSheetAt(i)));
            }
        }

        public void Dispose()
        {
            workbook.Close();
        }
    }

    public class Worksheet
    {
        public Cells Cells { get; private set; }

        internal Worksheet(ISheet sheet)
        {
            Cells = new Cells(sheet);
        }
    }
}
