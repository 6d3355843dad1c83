/*
 * Runs the query of a database call and returns every result set as a System.Data.DataSet. It can
 * then flatten the first table into the string-only DataSetResponse tree. Call opens and disposes
 * its own connection and command on each invocation, so nothing is shared between calls.
 * CreateDataSetResponse accepts Call's result or any other DataSet. DataSetUtil.IsEmpty tells
 * whether a result held any row at all.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using SELDANOR.Tasks.Calls;

namespace SELDANOR.Tasks.Database
{
    /// <summary>
    /// Runs the query of a database call (SQL Server or Oracle through OLE DB) and reads every result set.
    /// </summary>
    public class DatabaseCaller
    {
        public System.Data.DataSet Call(DatabaseCall call, List<OleDbParameter> parameters = null, int? timeout = null)
        {
            // When the call names no provider, the Microsoft provider constant is used to build
            // the connection string.
            string connectionString = DatabaseReader.AddProviderToConnectionString(call.ConnectionData, string.IsNullOrWhiteSpace(call.Provider) ? Constants.Providers.MICROSOFT : call.Provider);

            var result = new System.Data.DataSet();
            using (DbConnection connection = DatabaseReader.CreateConnection(connectionString))
            {
                connection.Open();
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = call.Query.Content;
                    command.CommandType = call.Query.Type;
                    // Without a timeout argument the command keeps its provider's default timeout.
                    if (timeout.HasValue)
                    {
                        command.CommandTimeout = timeout.Value;
                    }

                    if (parameters != null)
                    {
                        foreach (var parameter in parameters)
                        {
                            var dbParameter = command.CreateParameter();
                            dbParameter.ParameterName = parameter.ParameterName;
                            // Only name and value are copied from each OleDbParameter, not its
                            // type or direction, and a null value is sent as DBNull so the
                            // database receives NULL.
                            dbParameter.Value = parameter.Value ?? DBNull.Value;
                            command.Parameters.Add(dbParameter);
                        }
                    }

                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        int index = 0;
                        // DataTable.Load moves the reader on to the next result set and closes it
                        // after the last one, so this loop reads exactly one table per result set.
                        while (!reader.IsClosed)
                        {
                            // Tables are named Table, Table1, Table2 and so on; for example, the
                            // third result set becomes Table2.
                            var table = new DataTable("Table" + (index == 0 ? string.Empty : index.ToString()));
                            table.Load(reader);
                            result.Tables.Add(table);
                            index++;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Keeps the first result set as header and rows of text values.
        /// </summary>
        public DataSetResponse CreateDataSetResponse(System.Data.DataSet dataSet)
        {
            // Null is returned for a missing DataSet or one with no tables, while an empty first
            // table still yields columns and zero rows.
            if (dataSet == null || dataSet.Tables.Count == 0)
            {
                return null;
            }

            // Only the first table is kept and later result sets are dropped. Each cell becomes
            // its ToString text, and null or DBNull becomes a null Value.
            DataTable table = dataSet.Tables[0];
            return new DataSetResponse
            {
                DataSet = new DataSet
                {
                    Header = new Header { Columns = table.Columns.Cast<DataColumn>().Select(c => new Column { Name = c.ColumnName }).ToList() },
                    Body = new Body
                    {
                        Rows = table.Rows.Cast<DataRow>().Select(r => new Row
                        {
                            Fields = r.ItemArray.Select(v => new Field { Value = v == null || v == DBNull.Value ? null : v.ToString() }).ToList()
                        }).ToList()
                    }
                }
            };
        }
    }

    public static class DataSetUtil
    {
        public static bool IsEmpty(System.Data.DataSet dataSet)
        {
            // True for null, for no tables, or when every table has zero rows; a single row in any
            // table makes it false.
            return dataSet == null || dataSet.Tables.Count == 0 || dataSet.Tables.Cast<DataTable>().All(t => t.Rows.Count == 0);
        }
    }
}
