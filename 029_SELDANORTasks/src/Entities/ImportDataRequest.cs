/*
 * Bundles what an import run needs: connection string and query, the input file and its column
 * definitions, an output directory, row alias and column delimiter. It also holds parameter lists
 * for XML, OLE DB and SQL Server, the last keyed by string.
 */
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace SELDANOR.Tasks.Entities
{
    public class ImportDataRequest
    {
        public string ConnectionString { get; set; }
        public Query Query { get; set; }
        public FileRequestInput Input { get; set; }
        public List<Column> Columns { get; set; }
        public string OutputDirectoryPath { get; set; }
        public string RowAlias { get; set; }
        public List<XmlParameter> XmlParameters { get; set; }
        public List<OleDbParameter> OleDbParameters { get; set; }
        public Dictionary<string, SqlParameter> SqlParameters { get; set; }
        public string ColumnDelimiter { get; set; }
    }
}
