/*
 * Moves rows from a source database into a target query as XML documents. GetData runs the source
 * query and turns every row of every result set into an XML parameter, validated against the
 * configured columns. It returns one ImportDataRequest per result set, each carrying the target
 * connection string and query. SolveRequest then runs the target query once per row on a
 * connection the caller supplies, passing the row XML and a row alias. It collects per-row
 * failures as text and reports log and progress messages through the base class. Oracle
 * connections use OracleCommand-specific parameters, while other providers get OleDbParameter
 * objects.
 */
using SELDANOR.Logger;
using SELDANOR.Tasks.Entities;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using SELDANOR.Tasks.Properties;
using System.Xml;
using System;
using System.Collections.Concurrent;
using SELDANOR.Common.Extensions;
using SELDANOR.Common;
using SELDANOR.Data;
using System.Linq;
using System.Xml.Linq;
using System.Text;
using Oracle.ManagedDataAccess.Client;
using System.Globalization;

namespace SELDANOR.Tasks.Import
{
    public class DatabaseImporter : DataImporter
    {
        public DatabaseImporter(Task task) : base(task)
        {
        }

        public override List<ImportDataRequest> GetData(Import import, Entities.File files = null, Dictionary<string, SqlParameter> parameters = null, Dictionary<string, Stream> filesStreams = null)
        {

            // The default connection is stored back on import.Source, so the Import object stays
            // changed for anything that reads it later.
            if (import.Source.ConnectionData == null)
            {
                import.Source.ConnectionData = new ConnectionDataAttrs(Task.DefaultConnection);
            }

            // The provider is detected from the final connection string and decides between the
            // Oracle and the generic parameter paths.
            string connectionString = DatabaseReader.AddProviderToConnectionString(import.Source.ConnectionData, import.Source.Provider);
            Providers provider = DatabaseReader.GetProvider(connectionString);

            var request = new List<ImportDataRequest>();

            SendMessage(Strings.ImportingFromDatabase, LogType.TITLE);
            using (DbConnection conn = DatabaseReader.CreateConnection(connectionString))
            {
                conn.Open();
                Log.InfoSerialized("Calling GetMappedParameters: {0}", import.Source);
                // Maps the caller's parameters onto those of the source query. The result can be
                // null, which is why every use below checks for it.
                List<OleDbParameter> additionalParameters = ParametersReader.GetMappedParameters(parameters, connectionString, import.Source.Query);
                Log.Info("additionalParameters: " + (additionalParameters?.Count ?? 0));
                using (DbCommand cmd = conn.CreateCommand())
                {
                cmd.CommandText = import.Source.Query.Content;
                cmd.CommandType = import.Source.Query.Type;

                if (import.Settings.SqlConnectionTimeout != null)
                {
                    cmd.CommandTimeout = import.Settings.SqlConnectionTimeout.Value;
                }

                // BindByName makes Oracle match parameters by name rather than by position. Each
                // mapped name is added without its first character. Ref-cursor parameters are
                // added as outputs so cursor results can be read as result sets.
                if (provider == Providers.Oracle)
                {
                    //Oracle does not work with method Add(OleDbParameter)
                    OracleCommand oracleCmd = (OracleCommand)cmd;
                    oracleCmd.BindByName = true;

                    if (additionalParameters != null && additionalParameters.Any())
                    {
                        foreach (OleDbParameter parameter in additionalParameters)
                        {
                            oracleCmd.Parameters.Add(parameter.ParameterName.Substring(1), parameter.Value);
                        }
                    }
                    Dictionary<string, OracleDbType> refP = ParametersReader.GetRefCursorParameters(connectionString, import.Source.Query);
                    if (refP != null && refP.Count > 0)
                    {
                        foreach (var el in refP)
                        {
                            oracleCmd.Parameters.Add(el.Key, el.Value, ParameterDirection.Output);
                        }
                    }
                }
                else
                {
                    if (additionalParameters != null && additionalParameters.Any())
                    {
                        cmd.Parameters.AddRange(additionalParameters.ToArray());
                    }
                }


                ImportDataRequest item = new ImportDataRequest();
                List<XmlParameter> parameterXmls = new List<XmlParameter>();
                // This exec text exists only for the log line and is never executed. Two
                // parameters with values 5 and x give "exec <query> '5', 'x'".
                string sql = "exec " + cmd.CommandText;
                for (int i = 1; i <= cmd.Parameters.Count; i++)
                {
                    if (i == cmd.Parameters.Count)
                    {
                        sql += " '" + cmd.Parameters[i - 1].Value + "'";
                    }
                    else
                    {
                        sql += " '" + cmd.Parameters[i - 1].Value + "',";
                    }
                }
                Log.Info("SELDANOR.Tasks source stored procedure: " + sql);
                using (var reader = cmd.ExecuteReader())
                {
                    var import_xml = new System.Xml.XmlDocument();
                    import_xml.LoadXml(import.ColumnsConfiguration);
                    // This first item only seeds the target connection string, query and source
                    // parameters into the loop. It is replaced on the first pass and is never
                    // added to the result itself.
                    item.Columns = Configurations.GetColumns(null, import_xml, null, true);
                    item.ConnectionString = DatabaseReader.AddProviderToConnectionString(import.Target.ConnectionData, import.Target.Provider);
                    item.Query = import.Target.Query;
                    item.OleDbParameters = additionalParameters;
                    // Each result set becomes its own request, even one with no rows, which then
                    // has an empty parameter list. Columns is re-read from the configuration on
                    // every pass because CreateParameterXml overwrites column.Type with the
                    // current result set's field types.
                    do
                    {
                        item = new ImportDataRequest { Columns = Configurations.GetColumns(null, import_xml, null, true), ConnectionString = item.ConnectionString, Query = item.Query, OleDbParameters = item.OleDbParameters };
                        parameterXmls = CreateParameterXml(reader, item, import.Settings);


                        item.XmlParameters = parameterXmls;
                        request.Add(item);
                    } while (reader.NextResult());
                }
                return request;
                }
            }
        }

        /// <summary>
        /// Returns the error lines of failed rows, or an empty string when every row succeeded. A
        /// request with no rows returns the NoImportData text instead. The connection must already
        /// be open, and it is neither opened nor closed here.
        /// </summary>
        public string SolveRequest(ImportDataRequest request, Import import, DbConnection connection)
        {
            StringBuilder builder = new StringBuilder();

            if (request.XmlParameters == null || request.XmlParameters.Count == 0)
            {
                SendMessage(Strings.NoImportData);
                builder.AppendLine(Strings.NoImportData);
                return builder.ToString();
            }
            SendMessage(Strings.Found + request.XmlParameters.Count + Strings.RecordsToImport);



            try
            {
                Providers provider = DatabaseReader.GetProvider(request.ConnectionString);

                // The 1-based position serves as the alias for rows without one. It advances for
                // failed rows too, so aliases stay in step with row positions.
                int indxParameter = 1;
                foreach (XmlParameter parameter in request.XmlParameters)
                {
                    DbCommand cmd = null;
                    try
                    {
                        Log.Info(Strings.StartingImportRecord + parameter.Content + ".", LogType.DEBUG);
                        if (string.IsNullOrWhiteSpace(parameter.Alias))
                        {
                            parameter.Alias = indxParameter.ToString();
                        }
                        // Rows that failed column validation in CreateParameterXml are never
                        // executed. Their collected errors become this row's failure text.
                        if (parameter.Errors != null && parameter.Errors.Any())
                        {
                            throw new HandledException(string.Join(Environment.NewLine, parameter.Errors));
                        }

                        cmd = connection.CreateCommand();
                        cmd.CommandText = request.Query.Content;
                        cmd.CommandType = request.Query.Type;

                        if (import.Settings.SqlConnectionTimeout != null)
                        {
                            cmd.CommandTimeout = import.Settings.SqlConnectionTimeout.Value;
                        }
                        // Oracle receives the XML as an XmlType parameter named "parameter" plus a
                        // "rowAlias" value. Other providers get OleDbParameters with the same
                        // names. Empty XML content leaves out the "parameter" entry.
                        if (provider == Providers.Oracle)
                        {
                            if (parameter != null
                                && !string.IsNullOrEmpty(parameter.Content))
                            {
                                var elem = new OracleParameter();
                                elem.Value = parameter.Content;
                                elem.OracleDbType = OracleDbType.XmlType;
                                elem.ParameterName = "parameter";
                                elem.Direction = ParameterDirection.Input;
                                ((OracleCommand)cmd).Parameters.Add(elem);
                            }
                            if (!string.IsNullOrWhiteSpace(parameter.Alias))
                            {
                                ((OracleCommand)cmd).Parameters.Add("rowAlias", parameter.Alias);
                            }
                        }
                        else
                        {
                            if (parameter != null
                                && !string.IsNullOrEmpty(parameter.Content))
                            {
                                cmd.Parameters.Add(new OleDbParameter("parameter", parameter.Content));

                            }
                            if (!string.IsNullOrWhiteSpace(parameter.Alias))
                            {
                                cmd.Parameters.Add(new OleDbParameter("rowAlias", parameter.Alias));
                            }
                        }
                        // New OleDbParameter objects are built from each request parameter's name
                        // and value, because an ADO.NET parameter object can belong to only one
                        // command's collection.
                        if (request.SqlParameters != null && request.SqlParameters.Any())
                        {
                            var parameters = new List<OleDbParameter>();
                            foreach (var el in request.SqlParameters)
                            {
                                parameters.Add(new System.Data.OleDb.OleDbParameter(el.Value.ParameterName, el.Value.Value));
                            }

                            cmd.Parameters.AddRange(parameters.ToArray());
                        }

                        // As in GetData, this text is only logged.
                        string sql = "exec " + cmd.CommandText;
                        for (int i = 1; i <= cmd.Parameters.Count; i++)
                        {
                            if (i == cmd.Parameters.Count)
                            {
                                sql += " '" + cmd.Parameters[i - 1].Value + "'";
                            }
                            else
                            {
                                sql += " '" + cmd.Parameters[i - 1].Value + "',";
                            }
                        }
                        Log.Info("SELDANOR.Tasks: " + sql);
                        cmd.ExecuteNonQuery();

                        SendMessage(Strings.Record + parameter.Alias + Strings.FinishedSuccessfully, LogType.DEBUG);
                        // Progress is sent before it is increased. On a fresh importer with 4
                        // successful rows, the values sent are 0, 25, 50 and 75, and the total
                        // keeps growing across later requests. Failed rows neither send nor
                        // increase it.
                        SendPercentage(rowPercentage);



                        GetRowPercentage(request.XmlParameters.Count);

                    }
                    catch (Exception ex)
                    {
                        // A failed row is reported, added to the returned text and logged, and the
                        // loop moves on to the next row.
                        SendMessage(Strings.Record + parameter.Alias + Strings.FinishedWithErrors + ex.GetAllMessages(), LogType.ERROR);
                        builder.AppendLine(Strings.Record + parameter.Alias + Strings.FinishedWithErrors + ex.GetAllMessages());
                        if (Task.Verbose)
                        {
                            SendMessage(ex.StackTrace);
                        }
                        Log.Error(ex);
                    }
                    finally
                    {
                        cmd?.Dispose();
                    }
                    indxParameter++;
                }


            }
            catch (Exception ex)
            {
                // Failures outside the per-row handling are only sent as messages and are not
                // added to the returned text.
                if (Task.Verbose)
                {
                    SendMessage(ex.StackTrace, LogType.ERROR);
                }
                else
                {
                    SendMessage(ex.GetAllMessages(), LogType.ERROR);
                }
            }

            return builder.ToString();
        }

        private List<XmlParameter> CreateParameterXml(DbDataReader reader, ImportDataRequest request, Settings settings)
        {
            if (reader == null)
            {
                return null;
            }
            List<XmlParameter> resultList = new List<XmlParameter>();
            while (reader.Read())
            {
                XElement resultElement = new XElement("parameters");
                List<string> errors = null;
                for (int i = 0; i < reader.FieldCount; i++)
                {

                    string name = reader.GetName(i);
                    string valueStr = DataConverter.ToString(reader[name], "");


                    DbType typeColumn = TypeConvertor.ToDbType(reader.GetFieldType(i));
                    // Blank values skip normalisation.
                    if (!string.IsNullOrWhiteSpace(valueStr))
                    {
                        if (IsFieldTypeDate(typeColumn))
                        {
                            // Dates become round-trip "o" text, and numbers are re-emitted in
                            // invariant culture after parsing in the current one. Under a
                            // comma-decimal culture, "1234,5" becomes "1234.5".
                            valueStr = typeColumn == DbType.DateTimeOffset ? DateTimeOffset.Parse(valueStr).ToString("o") : DateTime.Parse(valueStr).ToString("o");
                        }
                        else if (IsFieldTypeNumber(typeColumn))
                        {
                            Decimal val = 0;
                            if (Decimal.TryParse(valueStr, out val))
                            {
                                valueStr = val.ToString(CultureInfo.InvariantCulture);
                            }
                        }
                    }

                    // When columns are configured, fields with no column of the same name
                    // (ignoring case) are dropped. Each matching column takes the reader's field
                    // type, so the type rules follow the source data, not the configuration. With
                    // no columns, every field passes through unvalidated.
                    if (request.Columns != null && request.Columns.Any())
                    {
                        Column column = request.Columns.FirstOrDefault(el => el.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
                        if (column == null)
                        {
                            continue;
                        }
                        else
                            column.Type = typeColumn;
                        // valueStr takes Validate's output, for example the column default in
                        // place of an empty value. Errors accumulate per row.
                        string err = ColumnValidator.Validate(column, valueStr, out valueStr);
                        if (!string.IsNullOrWhiteSpace(err))
                        {
                            if (errors == null)
                            {
                                errors = new List<string>();
                            }
                            errors.Add(err);
                        }
                    }
                    XElement paramXml = new XElement("parameter");
                    paramXml.SetAttributeValue("Name", name);
                    // Blank values are left out of the XML unless SendNullValues is set.
                    if (settings.SendNullValues || !string.IsNullOrWhiteSpace(valueStr))
                    {
                        paramXml.SetAttributeValue("Value", valueStr);

                        resultElement.Add(paramXml);
                    }

                }
                // When the task has a TaskId parameter, its SqlValue is appended to every row's
                // XML.
                if (Task.Parameters != null && Task.Parameters.ContainsKey("TaskId"))
                {
                    XElement paramXml = new XElement("parameter");
                    paramXml.SetAttributeValue("Name", "TaskId");
                    paramXml.SetAttributeValue("Value", Task.Parameters["TaskId"].SqlValue);
                    resultElement.Add(paramXml);
                }
                XmlParameter result = new XmlParameter(resultElement.ToString());
                // The alias and any validation errors travel with the row, so SolveRequest can
                // label it or refuse it.
                result.Alias = GetRowAlias(reader, settings.RowAlias);
                result.Errors = errors;
                resultList.Add(result);
            }
            return resultList;
        }

        /// <summary>
        /// These four types get their values rewritten as round-trip text.
        /// </summary>
        private bool IsFieldTypeDate(DbType type)
        {
            if (type == DbType.Date
                || type == DbType.DateTime
                || type == DbType.DateTime2
                || type == DbType.DateTimeOffset)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Only these four types are re-emitted in invariant culture. Integer types keep their
        /// converted text.
        /// </summary>
        private bool IsFieldTypeNumber(DbType type)
        {
            if (type == DbType.Currency
                || type == DbType.Decimal
                || type == DbType.Double
                || type == DbType.VarNumeric)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null for a blank template, and SolveRequest then uses the row's position as the
        /// alias. Each code in the template is resolved as a field of the reader's current row. If
        /// solving throws, a message is sent and the unsolved template text becomes the alias.
        /// </summary>
        private string GetRowAlias(DbDataReader reader, string aliasTemplate)
        {
            if (string.IsNullOrWhiteSpace(aliasTemplate))
            {
                return null;
            }
            try
            {
                aliasTemplate = aliasTemplate.Clone().ToString();
                aliasTemplate = aliasTemplate.SolveExpression(null, false, code =>
                {
                    return DataConverter.ToString(reader[code], "");
                });
            }
            catch (Exception ex)
            {
                if (Task.Verbose)
                {
                    SendMessage(ex.StackTrace, LogType.ERROR);
                }
                else
                {
                    SendMessage(ex.GetAllMessages(), LogType.ERROR);
                }
            }
            return aliasTemplate;
        }
    }
}
