/*
 * Fills an XML export template from the rows of a SqlDataReader. SolveTemplate loads the template
 * and clears the body of a working copy. For each row it appends generated record elements, built
 * either by Handlebars over computed column values or, for Dbf output, as a structured column and
 * record layout from CreateRecordNodes and CreateColumnNode. Numeric column values are added up in
 * a shared DataProcessor; these totals, plus COUNT and the generated BODY, are then substituted
 * into the footer, content and header. The wroteColumns flag makes the Dbf column description
 * appear only once per instance.
 */
using HandlebarsDotNet;
using SELDANOR.Common;
using SELDANOR.Common.Extensions;
using SELDANOR.Tasks.Entities;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml;

namespace SELDANOR.Tasks.Export
{
    public class TemplateManager
    {
        ExpressionSolver expressionSolver;
        /// <summary>
        /// Turns each reader row into a field dictionary and keeps numeric totals across every row
        /// this instance processes.
        /// </summary>
        DataProcessor dataProcessor = new DataProcessor();
        FileRequestOutput fileOutput;
        FormatSettings formatSettings;
        /// <summary>
        /// Set after the first Dbf record, so the columns description is written only once for the
        /// life of this instance, even across several SolveTemplate calls.
        /// </summary>
        bool wroteColumns;

        /// <summary>
        /// Throws HandledException when the request has no Output.
        /// </summary>
        public TemplateManager(ExportStoredProcedureResultsRequest request)
        {
            this.fileOutput = request.Output;
            if (this.fileOutput == null)
            {
                throw new HandledException("Output-ul este null!");
            }
            this.expressionSolver = new ExpressionSolver(this.fileOutput);
            formatSettings = request.FormatSettings;
        }

        public XmlDocument SolveTemplate(SqlDataReader reader)
        {
            // An inline Template string wins over TemplatePath. If both are blank the document
            // stays empty, and loading its copy below throws XmlException.
            XmlDocument originalTemplate = new XmlDocument();
            if (!string.IsNullOrWhiteSpace(fileOutput.Template))
            {
                originalTemplate.LoadXml(fileOutput.Template);
            }
            else if (!string.IsNullOrWhiteSpace(fileOutput.TemplatePath))
            {
                originalTemplate.Load(fileOutput.TemplatePath);
            }
            // The work is done on a copy so the original header, content, body and footer markup
            // stays intact as the expression source once the result nodes are rewritten.
            XmlDocument resultTemplate = new XmlDocument();
            resultTemplate.LoadXml(originalTemplate.InnerXml);

            XmlNode headerNode = originalTemplate.SelectSingleNode("//header");
            XmlNode contentNode = originalTemplate.SelectSingleNode("//content");
            XmlNode footerNode = originalTemplate.SelectSingleNode("//footer");
            XmlNode bodyNode = originalTemplate.SelectSingleNode("//body");

            // Without a body element the copy is returned unchanged and the reader is never read.
            if (bodyNode != null)
            {
                XmlNode resultBody = resultTemplate.SelectSingleNode("//body");
                XmlNode resultHeaderNode = resultTemplate.SelectSingleNode("//header");
                XmlNode resultContentNode = resultTemplate.SelectSingleNode("//content");
                XmlNode resultFooterNode = resultTemplate.SelectSingleNode("//footer");

                // Removes the body's children and attributes, so only generated records remain.
                resultBody.RemoveAll();

                // Only record elements directly under the original body act as per-row templates.
                XmlNodeList recordNodes = bodyNode.SelectNodes("record");
                // Counts the rows read, so INDEX is 1 for the first row and the final value
                // becomes COUNT.
                int index = 0;

                while (reader.Read())
                {
                    index++;

                    // With no configured columns, the processor is asked for every reader field.
                    bool readAllData = (fileOutput.Columns == null || fileOutput.Columns.Count == 0);

                    Dictionary<string, string> elements = dataProcessor.ProcessData(reader, readAllData, true, formatSettings);
                    var columnResults = new Dictionary<string, string>();
                    if (fileOutput.Columns != null && fileOutput.Columns.Count > 0)
                    {
                        foreach (OutputColumn column in fileOutput.Columns)
                        {
                            string calculatedExpression = expressionSolver.Solve(column.Expression, elements);
                            // A computed value is added to the row fields only when no field of
                            // that name exists yet; otherwise the row field stays and the computed
                            // value is kept only in columnResults.
                            if (!elements.ContainsKey(column.Name))
                            {
                                elements.Add(column.Name, calculatedExpression);
                            }

                            string formattedNumber = null;
                            //aggregate values
                            if (Array.IndexOf(DataProcessor.NumericTypes, column.Type?.ToLower()) > -1)
                            {
                                dataProcessor.SetAggregateValues(calculatedExpression, column.Name);
                            }

                            // Empty results stay null. Other results are formatted, so a parsed
                            // decimal 1234.5 with group ".", decimal "," and 2 digits becomes
                            // "1.234,50".
                            if (!string.IsNullOrEmpty(calculatedExpression))
                            {
                                formattedNumber = ValuePostProcessor.ProcessValue(column.Type.ToLower(), formatSettings, calculatedExpression);                                
                            }
                            // Duplicate column names, or an output parameter with the same name as
                            // a column, make Add throw ArgumentException.
                            columnResults.Add(column.Name, formattedNumber);
                        }

                        // Output parameters are constant values added to every row's Handlebars
                        // data, and only when columns are configured.
                        if (fileOutput.OutputParameters != null && fileOutput.OutputParameters.Count > 0)
                        {
                            foreach (var key in fileOutput.OutputParameters.Keys)
                            {
                                columnResults.Add(key, fileOutput.OutputParameters[key]);
                            }
                        }
                    }

                    if (fileOutput.FileType == FileTypes.Dbf)
                    {
                        // Each record template's text is split on commas, and each part is solved
                        // against the row fields plus INDEX, giving one value per position:
                        // "a,b,c" yields three values that CreateRecordNodes takes by position.
                        // Without record templates, CreateRecordNodes works out the values itself.
                        if (recordNodes.Count > 0)
                        {
                            foreach (XmlNode recordNode in recordNodes)
                            {
                                // INDEX goes into a copy so the row's elements dictionary is not
                                // changed.
                                Dictionary<string, string> tempDictionary = new Dictionary<string, string>(elements);
                                tempDictionary.Add("INDEX", index.ToString());
                                string[] recordColumns = Array.ConvertAll(recordNode.InnerText.Split(','), recordColumn => recordColumn.SolveExpression(tempDictionary, true));
                                List<XmlNode> recordsContent = CreateRecordNodes(resultTemplate, reader, elements, recordColumns);
                                foreach (XmlNode item in recordsContent)
                                {
                                    resultBody.AppendChild(item);
                                }
                            }
                        }
                        else
                        {
                            //create PM records
                            List<XmlNode> recordsContent = CreateRecordNodes(resultTemplate, reader, elements);
                            foreach (XmlNode item in recordsContent)
                            {
                                resultBody.AppendChild(item);
                            }
                        }
                    }
                    else
                    {
                        foreach (XmlNode recordNode in recordNodes)
                        {
                            string recordExpression = recordNode.InnerXml.ToString();
                            Dictionary<string, string> tempDictionary;
                            // Computed columns replace the raw fields as Handlebars data whenever
                            // there are any. INDEX is written into the chosen dictionary itself,
                            // replacing the previous row's value.
                            if (columnResults.Count > 0)
                            {
                                tempDictionary = columnResults;
                            }
                            else
                            {
                                tempDictionary = elements;
                            }
                            tempDictionary["INDEX"] = index.ToString();
                            // The Handlebars output is parsed as XML into a new record element;
                            // output that isn't well-formed makes the InnerXml assignment throw.
                            string recordElement = Handlebars.Compile(recordExpression)(tempDictionary);
                            XmlNode recordNod = resultTemplate.CreateNode(XmlNodeType.Element, "record", resultTemplate.DocumentElement.NamespaceURI);
                            recordNod.InnerXml = recordElement;

                            // Cells under row/cell marked IsExpression='True' are evaluated by
                            // NCalc after substitution, so "2*3" becomes "6"; blank cells are left
                            // alone.
                            XmlNodeList parentNodes = recordNod.SelectNodes("row/cell[@IsExpression='True']");

                            foreach (XmlNode parentNode in parentNodes)
                            {
                                if (!string.IsNullOrWhiteSpace(parentNode.InnerText))
                                {
                                    NCalc.Expression e = new NCalc.Expression(parentNode.InnerText);
                                    parentNode.InnerText = e.Evaluate()?.ToString();
                                }
                            }
                            resultBody.AppendChild(recordNod);
                        }
                    }
                }


                #region count binding values and replace in footer
                var resultFooter = new Dictionary<string, string>();
                Dictionary<string, double> aggregateValues = dataProcessor.AggregateValues;
                // COUNT is added to the processor's totals; a total already named COUNT makes Add
                // throw.
                aggregateValues.Add("COUNT", index);
                foreach (var key in aggregateValues.Keys)
                {
                    string formattedValue = aggregateValues[key].ToString();
                    // Non-Dbf output formats the totals as decimals using the request settings;
                    // Dbf keeps the plain double text.
                    if (fileOutput.FileType != FileTypes.Dbf)
                    {
                        formattedValue = ValuePostProcessor.ProcessValue("decimal", formatSettings, formattedValue);
                    }
                    resultFooter.Add(key, formattedValue);
                }

                // BODY holds the generated records, so the footer, content or header can embed
                // them.
                resultFooter.Add("BODY", resultBody.InnerXml);
                // The footer is solved first and stored as FOOTER so content and header can refer
                // to it. The header is filled only when HasHeader is set; otherwise it keeps its
                // original markup.
                if (resultFooterNode != null)
                {
                    resultFooterNode.InnerXml = footerNode.InnerXml.SolveExpression(resultFooter, true);
                    resultFooter.Add("FOOTER", resultFooterNode.InnerXml);
                }
                if (resultContentNode != null)
                {
                    resultContentNode.InnerXml = contentNode.InnerXml.SolveExpression(resultFooter, true);
                }
                if (resultHeaderNode != null && fileOutput.HasHeader)
                {
                    resultHeaderNode.InnerXml = headerNode.InnerXml.SolveExpression(resultFooter, true);
                }
                #endregion
            }
            return resultTemplate;
        }

        /// <summary>
        /// Builds one record element of value and type pairs for the current row. Only on the first
        /// call, a columns element describing each column's name, type, length and decimals comes
        /// before it.
        /// </summary>
        List<XmlNode> CreateRecordNodes(XmlDocument resultTemplate, SqlDataReader reader, Dictionary<string, string> elements, string[] recordColumns = null)
        {
            List<XmlNode> recordsContent = new List<XmlNode>();

            XmlNode columnsNode = resultTemplate.CreateNode(XmlNodeType.Element, "columns", resultTemplate.DocumentElement.NamespaceURI);
            XmlNode record = resultTemplate.CreateNode(XmlNodeType.Element, "record", resultTemplate.DocumentElement.NamespaceURI);

            if (fileOutput.Columns != null && fileOutput.Columns.Count > 0)
            {
                //pm export
                foreach (OutputColumn column in fileOutput.Columns)
                {
                    string dataType = column.Type;
                    string columnName = column.Name;
                    int columnLength = column.Length;
                    int columnDecimals = column.Decimals;
                    string value = null;
                    // Values from record templates are taken by the column's position in the
                    // configuration, so there must be at least as many values as configured
                    // columns.
                    if (recordColumns != null)
                    {
                        value = recordColumns[fileOutput.Columns.IndexOf(column)];
                    }
                    else
                    {
                        value = expressionSolver.Solve(column.Expression, elements);
                    }
                    CreateColumnNode(resultTemplate, dataType, columnName, value, columnLength, columnDecimals, ref columnsNode, ref record);
                }
            }
            else
            {
                //data from sql
                var schemaTable = reader.GetSchemaTable();
                // Without configured columns, column metadata comes from the reader's schema, with
                // NumericPrecision as length and NumericScale as decimals. length limits how many
                // schema columns take their value from recordColumns: with 3 record values and 5
                // fields, the first 3 fields use recordColumns by ordinal and the last 2 read the
                // reader directly.
                int length = recordColumns != null ? recordColumns.Length : 0;
                foreach (System.Data.DataRow row in schemaTable.Rows)
                {
                    string dataType = row["DataTypeName"].ToString();
                    string columnName = row["ColumnName"].ToString();
                    int columnLength = Convert.ToInt32(row["NumericPrecision"]);
                    int columnDecimals = Convert.ToInt32(row["NumericScale"]);

                    string value = null;
                    if (recordColumns != null && length > 0)
                    {
                        value = recordColumns[reader.GetOrdinal(columnName)];
                        length--;
                    }
                    else
                    {
                        value = reader[columnName].ToString();
                    }
                    CreateColumnNode(resultTemplate, dataType, columnName, value, columnLength, columnDecimals, ref columnsNode, ref record);
                }
            }
            // The columns description is placed only ahead of the first record.
            if (!wroteColumns)
            {
                recordsContent.Add(columnsNode);
                wroteColumns = true;
            }
            recordsContent.Add(record);

            return recordsContent;
        }

        /// <summary>
        /// The description node is built only while wroteColumns is false. The caller sets it after
        /// the first record, so every column of that record is described. Every call adds a value
        /// and type column to the record.
        /// </summary>
        void CreateColumnNode(XmlDocument resultTemplate, string fieldDataType, string columnName, string value, int columnLength, int columnDecimals, ref XmlNode columnsNode, ref XmlNode record)
        {
            if (!wroteColumns)
            {
                XmlNode columnNode = resultTemplate.CreateNode(XmlNodeType.Element, "column", resultTemplate.DocumentElement.NamespaceURI);
                XmlNode nameNode = resultTemplate.CreateNode(XmlNodeType.Element, "name", resultTemplate.DocumentElement.NamespaceURI);
                XmlNode typeNode = resultTemplate.CreateNode(XmlNodeType.Element, "type", resultTemplate.DocumentElement.NamespaceURI);
                XmlNode lengthNode = resultTemplate.CreateNode(XmlNodeType.Element, "length", resultTemplate.DocumentElement.NamespaceURI);
                XmlNode decimalsNode = resultTemplate.CreateNode(XmlNodeType.Element, "decimals", resultTemplate.DocumentElement.NamespaceURI);

                nameNode.InnerText = columnName;
                typeNode.InnerText = fieldDataType;
                lengthNode.InnerText = columnLength.ToString();
                decimalsNode.InnerText = columnDecimals.ToString();

                columnNode.AppendChild(nameNode);
                columnNode.AppendChild(typeNode);
                columnNode.AppendChild(lengthNode);
                columnNode.AppendChild(decimalsNode);

                columnsNode.AppendChild(columnNode);
            }

            XmlNode columnNode1 = resultTemplate.CreateNode(XmlNodeType.Element, "column", resultTemplate.DocumentElement.NamespaceURI);
            XmlNode valueNode = resultTemplate.CreateNode(XmlNodeType.Element, "value", resultTemplate.DocumentElement.NamespaceURI);
            XmlNode typeNode1 = resultTemplate.CreateNode(XmlNodeType.Element, "type", resultTemplate.DocumentElement.NamespaceURI);

            valueNode.InnerText = value;
            typeNode1.InnerText = fieldDataType;

            columnNode1.AppendChild(valueNode);
            columnNode1.AppendChild(typeNode1);

            record.AppendChild(columnNode1);
        }
    }
}
