/*
 * Writes a DataTable to an NPOI spreadsheet sheet and saves the workbook to the output file path.
 * The constructor takes its output settings and expression solver from the request's Output.
 * WriteExcel writes a header row at index 0 and data from index 1, then writes the whole workbook
 * to disk. releaseObject releases a COM object, logs any failure and then forces a garbage
 * collection.
 */
using NPOI.SS.UserModel;
using SELDANOR.Common;
using SELDANOR.Common.Extensions;
using SELDANOR.Logger;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.ViewClasses;
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using DataRow = System.Data.DataRow;

namespace SELDANOR.Tasks.Export.Exporters
{
    public partial class XlsExporter : BaseExporter
    {
        private FileRequestOutput fileOutput;
        private ExpressionSolver expressionSolver;

        /// <summary>
        /// WriteExcel needs both to be set before it runs; it writes its cells into worksheet and
        /// saves the whole workbook.
        /// </summary>
        private NPOI.SS.UserModel.IWorkbook workbook;
        private NPOI.SS.UserModel.ISheet worksheet;

        private MemoryStream ms = new MemoryStream();

        /// <summary>
        /// Throws HandledException when the request has no Output, so every instance has a
        /// fileOutput.
        /// </summary>
        public XlsExporter(ExportStoredProcedureResultsRequest request, TaskSheet taskSheet = null) : base(request, taskSheet)
        {
            this.fileOutput = request.Output;
            if (fileOutput == null)
            {
                throw new HandledException("Unable to create FileRequestOutput.");
            }
            this.expressionSolver = new ExpressionSolver(fileOutput);

        }

        /// <summary>
        /// Reads no template; the override is empty.
        /// </summary>
        public override void ReadTemplate(XmlDocument template)
        {

        }

        /// <summary>
        /// A null table returns without creating or touching the file.
        /// </summary>
        private void WriteExcel(DataTable dataTable)
        {
            if (dataTable == null)
            {
                return;
            }
            int rowNumber = 0, colNumber = 0;
            // Header names come from the configured columns when there are any, otherwise from the
            // DataTable's column names.
            if (fileOutput.Columns != null && fileOutput.Columns.Count > 0)
            {
                foreach (var column in fileOutput.Columns)
                {
                    // GetRow and GetCell reuse an existing row or cell and create one only when it
                    // is missing.
                    IRow row = worksheet.GetRow(rowNumber) ?? worksheet.CreateRow(rowNumber);
                    ICell cell = row.GetCell(colNumber) ?? row.CreateCell(colNumber);
                    cell.SetCellValue(column.Name);
                    colNumber++;
                }
            }
            else
            {
                
                foreach (DataColumn column in dataTable.Columns)
                {
                    IRow row = worksheet.GetRow(rowNumber) ?? worksheet.CreateRow(rowNumber);
                    ICell cell = row.GetCell(colNumber) ?? row.CreateCell(colNumber);
                    cell.SetCellValue(column.ColumnName);
                    colNumber++;
                }
            }

            // Data cells are written for every DataTable column in table order, even when the
            // headers came from the configuration, so headers and data line up only by position.
            // rowNumber is incremented before any cell is written, so the first data row is row 1.
            foreach (DataRow dr in dataTable.Rows)
            {
                colNumber = 0;
                rowNumber++;
                foreach (DataColumn column in dataTable.Columns)
                {
                    IRow row = worksheet.GetRow(rowNumber) ?? worksheet.CreateRow(rowNumber);
                    ICell cell = row.GetCell(colNumber) ?? row.CreateCell(colNumber);
                    // Each value is written as text from ToString; a DBNull value becomes an empty
                    // string.
                    cell.SetCellValue(dr[column].ToString());
                    colNumber++;
                }
            }

            // FileMode.Create replaces any file already at FilePath.
            using (FileStream fs = new FileStream(fileOutput.FilePath, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(fs);
            }
        }

        private void releaseObject(object obj)
        {
            try
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                Log.Error("Exception Occured while releasing object " + ex.ToString());
                obj = null;
            }
            finally
            {
                // Runs a collection whether the release succeeded or failed.
                GC.Collect();
            }
        }
    }
}
