/*
 * Collects the rows of every call in one DataTable named Row and, after each batch, rewrites the
 * output file from it. DataSet.WriteXml uses the DataSet name for the root element, the table name
 * for each row element and the column names for the child elements.
 */
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using SELDANOR.Tasks.ViewClasses;

namespace SELDANOR.Tasks.Export.Exporters
{
    /// <summary>
    /// Writes the exported rows as XML: &lt;Rows&gt;&lt;Row&gt;&lt;Column&gt;value&lt;/Column&gt;...&lt;/Row&gt;&lt;/Rows&gt;.
    /// </summary>
    public class XmlExporter : BaseExporter
    {
        private readonly DataTable rows = new DataTable("Row");

        public XmlExporter(ExportStoredProcedureResultsRequest request) : base(request)
        {
        }

        public override void ReadRow(SqlDataReader reader, PaginatedViewResultModel paginatedViewResultModel = null)
        {
            if (paginatedViewResultModel != null)
            {
                var table = new DataTable("Row");
                foreach (var header in paginatedViewResultModel.Header)
                {
                    // Column names that aren't valid XML names are escaped, e.g. "Total Value"
                    // becomes "Total_x0020_Value".
                    table.Columns.Add(XmlConvert.EncodeLocalName(header.ColumnName));
                }
                foreach (object[] dataRow in paginatedViewResultModel.Data)
                {
                    table.Rows.Add(dataRow);
                }
                rows.Merge(table);
            }
            else if (reader != null && reader.FieldCount > 0)
            {
                var table = new DataTable("Row");
                table.Load(reader);
                rows.Merge(table);
            }
            else
            {
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Request.Output.FilePath));
            var dataSet = new DataSet("Rows");
            // A copy is added because a DataTable can belong to only one DataSet; adding rows
            // itself would fail on the next call.
            dataSet.Tables.Add(rows.Copy());
            dataSet.WriteXml(Request.Output.FilePath);
        }

        public override void ReadTemplate(XmlDocument template)
        {
        }
    }
}
