/*
 * Writes export results to a DBF table in two stages. The file header and field descriptors are
 * written by hand with a BinaryWriter, and rows are then appended through OLE DB INSERT statements
 * on a connection whose data source is the output directory. Rows come either from a SqlDataReader
 * in ReadRow, optionally reshaped by configured column expressions, or from a solved XML template
 * in ReadTemplate with content, body and footer sections. Whichever of the two runs first creates
 * the table and sets wroteHeader, so later calls only insert. All work goes through a fixed
 * Results.dbf beside the output path, and Clear closes the connection and renames that file to the
 * requested file name.
 */
using SELDANOR.Common;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.ViewClasses;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml;
using DataRow = System.Data.DataRow;
using File = System.IO.File;

namespace SELDANOR.Tasks.Export.Exporters
{
    public class DbfExporter : BaseExporter
    {
        private FileRequestOutput fileOutput;
        /// <summary>
        /// headerLines and footerLines are filled by ReadTemplate with ready-made INSERT statements
        /// built from the template's content and footer sections.
        /// </summary>
        private List<string> headerLines = new List<string>();
        private List<string> footerLines = new List<string>();
        private DataProcessor dataProcessor = new DataProcessor();
        /// <summary>
        /// Set once the DBF file has been created, by either ReadRow or ReadTemplate, and never
        /// reset, so the field layout comes from the first call only.
        /// </summary>
        private bool wroteHeader;
        /// <summary>
        /// Opened in the constructor and kept open for every INSERT until Clear closes it.
        /// </summary>
        private OleDbConnection connection;
        private ExpressionSolver expressionSolver;
        private string databaseFilePath;

        public DbfExporter(ExportStoredProcedureResultsRequest request) : base(request)
        {
            fileOutput = request.Output;

            if (fileOutput == null)
            {
                throw new HandledException("Unable to create FileRequestOutput.");
            }
            else
            {
                // The working file name is always Results.dbf in the output directory; a leftover
                // copy is deleted so the table starts out empty.
                databaseFilePath = Path.Combine(Path.GetDirectoryName(fileOutput.FilePath), "Results.dbf");
                if (File.Exists(databaseFilePath))
                {
                    File.Delete(databaseFilePath);
                }
                // The data source is the directory rather than a file; with dBase extended
                // properties each .dbf file there acts as a table, which is why the INSERT
                // statements name the table Results.
                connection = new OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + Path.GetDirectoryName(fileOutput.FilePath) + ";Extended Properties=dBase III");
                connection.Open();
                expressionSolver = new ExpressionSolver(fileOutput);
            }
        }

        public override void ReadRow(SqlDataReader reader, PaginatedViewResultModel paginatedViewResultModel = null)
        {
            if (reader == null || reader.FieldCount == 0)
            {
                return;
            }

            // The schema table is read before Load, because Load consumes the reader; it supplies
            // type, name, precision and scale when no output columns are configured.
            var schema = reader.GetSchemaTable();

            DataTable dt = new DataTable();
            dt.Load(reader);

            // Only the first call that has a result creates the table, and it first deletes any
            // file already at the output path.
            if (!wroteHeader)
            {
                if (File.Exists(fileOutput.FilePath))
                {
                    File.Delete(fileOutput.FilePath);
                }

                // Configured output columns define the layout; otherwise each result column
                // becomes a field with its SQL type name, precision as length and scale as
                // decimals, which CreateFile then adjusts per type.
                if (fileOutput.Columns != null && fileOutput.Columns.Count > 0)
                {
                    CreateFile(fileOutput.Columns);
                }
                else
                {
                    List<OutputColumn> columns = new List<OutputColumn>();

                    foreach (DataRow dataRow in schema.Rows)
                    {
                        OutputColumn column = new OutputColumn();
                        column.Type = dataRow["DataTypeName"].ToString();
                        column.Name = dataRow["ColumnName"].ToString();
                        column.Length = column.Length = Convert.ToInt32(dataRow["NumericPrecision"]);
                        column.Decimals = column.Decimals = Convert.ToInt32(dataRow["NumericScale"]);
                        columns.Add(column);
                    }

                    CreateFile(columns);
                }

                wroteHeader = true;
            }

            foreach (DataRow row in dt.Rows)
            {
                // Each DataRow becomes one INSERT built as literal text, with every value
                // formatted by CreateInsertValueText according to its column type.
                using (var command = connection.CreateCommand())
                {
                    string commandStart = null;

                    commandStart = "Insert into Results values(";

                    if (fileOutput.Columns != null && fileOutput.Columns.Count > 0)
                    {
                        // Each configured column's expression is solved against the processed row
                        // values, and the result is added to the same dictionary under the column
                        // name. Expressions of later columns can therefore use columns computed
                        // before them; when a name is already present, the first value is kept.
                        var result = dataProcessor.ProcessData(row, false, false);

                        foreach (var column in fileOutput.Columns)
                        {
                            string value = expressionSolver.Solve(column.Expression, result);

                            if (!result.ContainsKey(column.Name))
                            {
                                result.Add(column.Name, value);
                            }
                            commandStart += CreateInsertValueText(value, column.Type);

                            if (fileOutput.Columns.IndexOf(column) != fileOutput.Columns.Count - 1) { commandStart += ", "; }
                        }
                    }
                    else
                    {
                        // Without configured columns, values are written in result order and the
                        // type is the .NET type name. String, DateTime or Guid match
                        // CreateInsertValueText case-insensitively, while names such as Int32 fall
                        // to its unquoted default.
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            string columnType = dt.Columns[i].DataType.Name;
                            string value = DataConverter.ToString(row[dt.Columns[i]], "");

                            commandStart += CreateInsertValueText(value, columnType);

                            if (i != dt.Columns.Count - 1) { commandStart += ","; }
                        }
                    }

                    commandStart += ")";
                    command.CommandText = commandStart;
                    command.ExecuteNonQuery();
                }
            }
        }

        public override void ReadTemplate(XmlDocument solvedTemplate)
        {
            // content and footer become ready-made INSERT statements, while body holds both the
            // column layout and the records.
            var contentNode = solvedTemplate.SelectSingleNode("//content");
            var footerNode = solvedTemplate.SelectSingleNode("//footer");
            var bodyNode = solvedTemplate.SelectSingleNode("//body");

            headerLines = CreateCommandsList(contentNode);
            footerLines = CreateCommandsList(footerNode);

            using (var command = connection.CreateCommand())
            {
                string commandStart = null;

                // The layout is read from body/columns/column elements, each needing type, name,
                // length and decimals children. A missing child throws NullReferenceException, and
                // a non-numeric length or decimals throws FormatException.
                if (!wroteHeader)
                {
                    if (File.Exists(fileOutput.FilePath))
                    {
                        File.Delete(fileOutput.FilePath);
                    }

                    var columnNodes = bodyNode.SelectSingleNode("columns").SelectNodes("column");
                    var columns = new List<OutputColumn>();
                    for (var i = 0; i < columnNodes.Count; i++)
                    {
                        var columnNode = columnNodes[i];
                        OutputColumn column = new OutputColumn();
                        column.Type = columnNode.SelectSingleNode("type").InnerText;
                        column.Name = columnNode.SelectSingleNode("name").InnerText;
                        column.Length = Convert.ToInt32(columnNode.SelectSingleNode("length").InnerText);
                        column.Decimals = Convert.ToInt32(columnNode.SelectSingleNode("decimals").InnerText);
                        columns.Add(column);
                    }
                    CreateFile(columns);
                }

                // Set even when this call did not create the file, so a later ReadRow will not
                // recreate it.
                wroteHeader = true;

                // Rows enter the table in this order: content lines, then body records, then
                // footer lines, all through the same command object.
                InsertRecords(command, headerLines);

                // Each record's column elements supply value and type, and the values are placed
                // positionally in element order.
                foreach (XmlNode recordNode in bodyNode.SelectNodes("record"))
                {
                    commandStart = "Insert into Results values(";

                    var rows = recordNode.SelectNodes("column");
                    for (int i = 0; i < rows.Count; i++)
                    {
                        var columnNode = rows[i];
                        string value = columnNode.SelectSingleNode("value").InnerText;
                        string columnType = columnNode.SelectSingleNode("type").InnerText;
                        commandStart += CreateInsertValueText(value, columnType);

                        if (i != rows.Count - 1) { commandStart += ","; }
                    }

                    commandStart += ")";
                    command.CommandText = commandStart;
                    command.ExecuteNonQuery();
                }

                InsertRecords(command, footerLines);
            }
        }

        /// <summary>
        /// Turns a template section into INSERT statements: the section's inner XML is trimmed and
        /// split on CRLF, and each line is split on commas. Empty fields become null and others are
        /// inserted unquoted, so the text must already hold SQL literals. Example: the line 'AB',,5
        /// becomes Insert into RESULTS values ('AB',null,5). A comma inside a quoted value splits
        /// it like any other, and a null node gives an empty list.
        /// </summary>
        private List<string> CreateCommandsList(XmlNode node)
        {
            List<string> headerLines = new List<string>();
            if (node != null)
            {
                var rows = node.InnerXml.Trim().ToString().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                for (int j = 0; j < rows.Length; j++)
                {
                    string commandStart = "Insert into RESULTS values (";
                    var values = rows[j].Trim().Split(',');
                    string value = null;
                    for (int i = 0; i < values.Length; i++)
                    {
                        var row = values[i];
                        if (string.IsNullOrEmpty(row))
                        {
                            value = "null";
                        }
                        else
                        {
                            value = row;
                        }
                        commandStart += value;

                        if (i != values.Length - 1) { commandStart += ","; }
                    }

                    commandStart += ")";
                    headerLines.Add(commandStart);
                }
            }

            return headerLines;
        }

        /// <summary>
        /// Runs each prepared statement on the shared command, replacing its CommandText every
        /// time; an empty list runs nothing.
        /// </summary>
        private void InsertRecords(OleDbCommand command, List<string> commands)
        {
            if (commands.Count > 0)
            {
                foreach (var recordNode in commands)
                {
                    command.CommandText = recordNode;
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Formats one value as an SQL literal. Null or empty becomes null and single quotes are
        /// doubled. Character and GUID types are quoted, date types are parsed with
        /// Convert.ToDateTime and written quoted in the current culture's short date pattern, and
        /// anything else is inserted as it stands. Example: O'Neil as nvarchar gives 'O''Neil', and
        /// 12.5 as decimal gives 12.5. An unparsable date throws FormatException.
        /// </summary>
        private string CreateInsertValueText(string value, string columnType)
        {
            string returnVal = "";
            if (string.IsNullOrEmpty(value))
            {
                returnVal += "null";
            }
            else
            {
                value = value.ToString().Replace("'", "''");
                switch (columnType.ToLower())
                {
                    case "string":
                    case "xml":
                    case "nchar":
                    case "text":
                    case "ntext":
                    case "nvarchar":
                    case "varchar":
                    case "char":
                    case "guid":
                    case "uniqueidentifier":
                        returnVal += "'" + value + "'";
                        break;
                    case "datetime2":
                    case "datetime":
                    case "smalldatetime":
                    case "date":
                        returnVal += "'" + Convert.ToDateTime(value).ToString("d") + "'";
                        break;
                    default:
                        returnVal += value;
                        break;
                }
            }

            return returnVal;
        }

        /// <summary>
        /// Maps each column to a DBF field type and size and sums the sizes into the record length.
        /// It then writes the 32-byte file header, one 32-byte descriptor per field and the closing
        /// marker bytes. Columns are changed in place, so the caller's list holds the DBF types and
        /// sizes afterwards.
        /// </summary>
        private void CreateFile(List<OutputColumn> columns)
        {
            int length = 0;

            Dictionary<string, int> duplicateNames = new Dictionary<string, int>();

            for (int i = 0; i < columns.Count; i++)
            {
                OutputColumn column = columns[i];
                string columnType = column.Type.ToLower();
                switch (columnType)
                {
                    // Numeric SQL types keep the length and decimals they came with, while int,
                    // bit and the date types get fixed sizes. Character types are capped at 255,
                    // and a zero length also becomes 255. Types not listed keep whatever values
                    // they already have.
                    case "bigint":
                    case "smallint":
                    case "tinyint":
                    case "numeric":
                    case "real":
                    case "smallmoney":
                    case "float":
                    case "money":
                    case "decimal":
                        column.DbfType = 'N';
                        break;
                    case "int":
                        column.Length = 10;
                        column.Decimals = 0;
                        column.DbfType = 'N';
                        break;
                    case "bit":
                        column.Length = 1;
                        column.Decimals = 0;
                        column.DbfType = 'L';
                        break;
                    case "date":
                    case "datetime":
                    case "datetime2":
                    case "smalldatetime":
                        column.Length = 8;
                        column.Decimals = 0;
                        column.DbfType = 'D';
                        break;
                    case "string":
                    case "char":
                    case "nchar":
                    case "ntext":
                    case "nvarchar":
                    case "text":
                    case "uniqueidentifier":
                    case "guid":
                    case "varchar":
                    case "xml":
                        if (column.Length > 255 || column.Length == 0)
                        {
                            column.Length = 255;
                        }
                        column.Decimals = 0;
                        column.DbfType = 'C';
                        break;
                }
                // Example: int (10), bit (1) and date (8) give a total length of 19.
                length += column.Length;
            }

            using (BinaryWriter w = new BinaryWriter(new FileStream(Path.Combine(Path.GetDirectoryName(fileOutput.FilePath), "Results.dbf"), FileMode.Create)))
            {
                // Version byte, then the current date as year modulo 100, month and day.
                w.Write(Convert.ToByte(3));
                w.Write(Convert.ToByte(DateTime.Now.Year % 100));
                w.Write(Convert.ToByte(DateTime.Now.Month));
                w.Write(Convert.ToByte(DateTime.Now.Day));
                // Four zero bytes for the record count; rows are added afterwards through the OLE
                // DB connection.
                w.Write(new byte[4]);
                // Header size is 32 bytes for this header, plus 32 per descriptor, plus one
                // terminator byte; three columns give (3+1)*32+1 = 129.
                w.Write(Convert.ToInt16((columns.Count + 1) * 32 + 1));
                // Record size adds one byte to the summed field lengths for the deletion flag that
                // starts each DBF record, so 19 becomes 20.
                w.Write(Convert.ToInt16(length + 1));
                w.Write(new byte[20]);

                for (int i = 0; i < columns.Count; i++)
                {
                    var column = columns[i];
                    // Field names have their spaces removed, and names of ten or more characters
                    // are cut to nine. When several column names start with the same nine
                    // characters, a counter is appended, so CustomerName and CustomerNumber become
                    // CustomerN1 and CustomerN2.
                    string columnName = column.Name.Replace(" ", string.Empty);
                    byte[] buffer = new byte[11];
                    int pos = 0;
                    int count = columnName.Length < 10 ? columnName.Length : 9;
                    string nameStart = column.Name.Replace(" ", string.Empty).Substring(0, count);
                    if (count >= 9)
                    {
                        if ((from el in columns where el.Name.StartsWith(nameStart) select el).Count() > 1)
                        {
                            if (!duplicateNames.Any(el => el.Key == nameStart))
                            {
                                duplicateNames.Add(nameStart, 1);
                            }
                            else
                            {
                                duplicateNames[nameStart]++;
                            }
                            nameStart += duplicateNames[nameStart];
                        }
                    }
                    // Only the first ten bytes are filled and the eleventh stays zero;
                    // Convert.ToByte throws OverflowException on any character above 255.
                    for (; pos < 10; pos++)
                    {
                        if (nameStart.Length > pos)
                        {
                            buffer[pos] = Convert.ToByte(nameStart[pos]);
                        }
                    }

                    w.Write(buffer);
                    w.Write(Convert.ToByte(column.DbfType));
                    w.Write(new byte[4]);
                    // Length and decimals take one byte each, so values above 255 throw
                    // OverflowException.
                    w.Write(Convert.ToByte(column.Length));
                    w.Write(Convert.ToByte(column.Decimals));
                    w.Write(new byte[14]);
                }
                // Byte 13 ends the field descriptors and is counted in the header size above; byte
                // 26 marks the end of the file.
                w.Write(Convert.ToByte(13));
                w.Write(Convert.ToByte(26));
                w.Close();
            }
        }

        /// <summary>
        /// Closes the connection, then renames Results.dbf to the requested file name in the same
        /// directory; File.Move throws IOException if a file with that name already exists.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            connection.Close();

            string directory = Path.GetDirectoryName(fileOutput.FilePath);

            File.Move(Path.Combine(directory, "Results.dbf"), Path.Combine(directory, fileOutput.FileName));
        }
    }
}
