/*
 * Writes export results as text lines through a TxtFileWriter that is created on first use and
 * closed by Clear. ReadRow has two paths. A PaginatedViewResultModel is written as its header
 * names followed by its rows. A SqlDataReader result is loaded into a DataTable and written row by
 * row, either post-processed directly or passed through configured column expressions.
 * ReadTemplate writes the content, body and footer text of a solved XML template as single-value
 * lines.
 */
using SELDANOR.Common;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.FileWriters;
using SELDANOR.Tasks.ViewClasses;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml;

namespace SELDANOR.Tasks.Export.Exporters
{
    public class TxtExporter : BaseExporter
    {
        private FileRequestOutput fileOutput;
        private TxtFileWriter writer;
        /// <summary>
        /// Limits the header line to the first reader result; the paginated path writes its header
        /// line on every call.
        /// </summary>
        private bool wroteHeader;
        private ExpressionSolver expressionSolver;

        public TxtExporter(ExportStoredProcedureResultsRequest request) : base(request)
        {
            fileOutput = request.Output;

            if (fileOutput == null)
            {
                throw new HandledException("Unable to create FileRequestOutput.");
            }
            expressionSolver = new ExpressionSolver(fileOutput);
        }

        public override void ReadRow(SqlDataReader reader, PaginatedViewResultModel paginatedViewResultModel = null)
        {
            // A paginated model takes precedence over the reader, and the file's directory is
            // created before the writer is opened there.
            if (paginatedViewResultModel != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileOutput.FilePath));
                FileRow fileLine;
                fileLine = new FileRow();
                foreach (var header in paginatedViewResultModel.Header)
                {
                    fileLine.Add(header.ColumnName);
                }
                if (writer == null)
                {
                    writer = new TxtFileWriter(fileOutput.FilePath, fileOutput);
                }

                writer.WriteRow(fileLine, true);

                foreach (object[] dataRow in paginatedViewResultModel.Data)
                {
                    fileLine = new FileRow();
                    for (int j = 0; j < dataRow.Length; j++)
                    {
                        // Null cells are written as empty strings.
                        fileLine.Add(dataRow[j] == null ? "" : dataRow[j].ToString());
                    }
                    writer.WriteRow(fileLine, true);
                }
            }
            else
            {
                // On this branch the model is always null, so a missing reader or one with no
                // fields returns without writing.
                if (reader == null || reader.FieldCount == 0)
                {
                    if (paginatedViewResultModel == null || paginatedViewResultModel.Data.Count() == 0)
                    {
                        return;
                    }
                }
                DataTable dt = new DataTable();
                dt.Load(reader);
                // With configured columns, raw values are only collected for the expressions, and
                // the output line holds the expression results. Otherwise every result column is
                // written after ValuePostProcessor formatting.
                bool expression = fileOutput.Columns != null && fileOutput.Columns.Count > 0;
                if (writer == null)
                {
                    writer = new TxtFileWriter(fileOutput.FilePath, fileOutput);
                }

                if (fileOutput.HasHeader && !wroteHeader)
                {
                    var fileLine = new FileRow();
                    if (fileOutput.Columns != null && fileOutput.Columns.Count > 0)
                    {
                        foreach (var column in fileOutput.Columns)
                        {
                            fileLine.Add(column.Name);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            string name = dt.Columns[i].ColumnName;
                            fileLine.Add(name == null ? null : name);
                        }
                    }
                    writer.WriteRow(fileLine, true);
                    wroteHeader = true;
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    var fileLine = new FileRow();
                    var result = new Dictionary<string, string>();
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        string columnType = dt.Columns[j].DataType.Name;
                        var columnName = dt.Columns[j].ColumnName;
                        string data = null;
                        if (expression)
                        {
                            // Before values reach the expression solver, single quotes are escaped
                            // with a backslash and boolean text is lowercased, so True becomes
                            // true. An empty decimal, int or double becomes 0.
                            data = dt.Rows[i][dt.Columns[j]].ToString().Replace("'", "\\'");
                            if (!string.IsNullOrWhiteSpace(data) && dt.Columns[j].DataType == typeof(bool))
                            {
                                data = data.ToLower();
                            }
                            if (string.IsNullOrEmpty(data))
                            {
                                if (dt.Columns[j].DataType == typeof(decimal) || dt.Columns[j].DataType == typeof(int) || dt.Columns[j].DataType == typeof(double))
                                {
                                    data = "0";
                                }
                            }
                            result.Add(columnName, data);
                        }
                        else
                        {
                            // Uses the settings of the configured column at the same position, or
                            // null when there is none.
                            ColumnSettings settings = Request.Output.Columns != null && Request.Output.Columns.Count > j ? Request.Output.Columns[j].ColumnSettings : null;
                            data = ValuePostProcessor.ProcessValue(columnType, Request.FormatSettings, ((dt.Rows[i][dt.Columns[j]] ?? string.Empty).ToString()), settings);
                            // Empty results are written as null rather than as an empty string.
                            fileLine.Add(string.IsNullOrEmpty(data) ? null : data);
                        }
                    }
                    if (expression)
                    {
                        int index = 0;
                        foreach (var column in fileOutput.Columns)
                        {
                            // Solved values are added under the column name so later expressions
                            // can refer to them; settings come from Request.Output.Columns at the
                            // same index.
                            var value = expressionSolver.Solve(column.Expression, result);
                            if (!result.ContainsKey(column.Name))
                            {
                                result.Add(column.Name, value);
                            }
                            string data = null;
                            if (!string.IsNullOrEmpty(value))
                            {
                                // An empty expression result skips post-processing and is written
                                // as null.
                                data = ValuePostProcessor.ProcessValue(column.Type.ToLower(), Request.FormatSettings, value, Request.Output.Columns[index].ColumnSettings);
                            }
                            fileLine.Add(string.IsNullOrEmpty(data) ? null : data);
                            index = index + 1;
                        }
                    }
                    writer.WriteRow(fileLine, true);
                    // Progress is reported through the base class after each written row.
                    SendPercentage(rowPercentage);
                    GetRowPercentage(dt.Rows.Count);
                }
            }
        }

        /// <summary>
        /// content, each child of body, and footer each become one line holding their inner text;
        /// missing sections are skipped.
        /// </summary>
        public override void ReadTemplate(XmlDocument template)
        {
            if (writer == null)
            {
                writer = new TxtFileWriter(fileOutput.FilePath, fileOutput);
            }

            var contentNode = template.SelectSingleNode("//content");
            if (contentNode != null)
            {
                WriteLine(contentNode.InnerText);
            }

            var bodyNodes = template.SelectSingleNode("//body");
            if (bodyNodes != null)
            {
                foreach (XmlNode row in bodyNodes)
                {
                    WriteLine(row.InnerText);
                }
            }

            var footerNode = template.SelectSingleNode("//footer");
            if (footerNode != null)
            {
                WriteLine(footerNode.InnerText);
            }
        }

        private void WriteLine(string line)
        {
            FileRow textRow = new FileRow();
            textRow.Add(line);
            // Template lines pass false to WriteRow, where data rows pass true.
            writer.WriteRow(textRow, false);
        }

        /// <summary>
        /// The writer is set to null after closing, so a later call opens a new one.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            if (writer != null)
            {
                writer.Close();
                writer = null;
            }
        }
    }
}
