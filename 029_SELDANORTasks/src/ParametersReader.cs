/*
 * Turns task parameters into query parameters in two steps. GetParameters runs a provisioning
 * query and keeps its first row as named values. GetMappedParameters then picks from those values
 * the ones a target query uses and rebuilds them as OleDb parameters. GetRefCursorParameters
 * separately asks Oracle's data dictionary which arguments of a procedure are REF CURSOR outputs.
 * Each method opens and disposes its own connection, so no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using Oracle.ManagedDataAccess.Client;
using SELDANOR.Tasks.Entities;

namespace SELDANOR.Tasks
{
    /// <summary>
    /// Reads task parameters from a provisioning query and maps task parameters onto the parameters of a query.
    /// </summary>
    public static class ParametersReader
    {
        /// <summary>
        /// Runs the provisioning query; each column of its first row becomes a parameter named after the column.
        /// </summary>
        public static Dictionary<string, SqlParameter> GetParameters(string connectionString, Query query)
        {
            // Blank input yields null rather than an empty dictionary, so callers can tell
            // "nothing to run" apart from "query returned no row".
            if (string.IsNullOrWhiteSpace(connectionString) || query == null || string.IsNullOrWhiteSpace(query.Content))
            {
                return null;
            }

            var parameters = new Dictionary<string, SqlParameter>();
            using (DbConnection connection = DatabaseReader.CreateConnection(connectionString))
            {
                connection.Open();
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = query.Content;
                    command.CommandType = query.Type;
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        // Only the first row is read. Any further rows are ignored, and with no
                        // row the dictionary comes back empty.
                        if (reader.Read())
                        {
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                var name = reader.GetName(i);
                                // The key is the bare column name, but the parameter name carries
                                // "@". A repeated column name keeps the later column's value, and
                                // SQL NULL becomes DBNull.Value.
                                parameters[name] = new SqlParameter("@" + name, reader.IsDBNull(i) ? DBNull.Value : reader.GetValue(i));
                            }
                        }
                    }
                }
            }
            return parameters;
        }

        /// <summary>
        /// The task parameters the query takes: for a stored procedure those among its declared parameters,
        /// for a text query those it names ("@Name"). Names keep the "@" prefix.
        /// </summary>
        public static List<OleDbParameter> GetMappedParameters(Dictionary<string, SqlParameter> taskParameters, string connectionString, Query query)
        {
            if (taskParameters == null || taskParameters.Count == 0 || query == null || string.IsNullOrWhiteSpace(query.Content))
            {
                return null;
            }

            IEnumerable<string> names;
            if (query.Type == CommandType.StoredProcedure)
            {
                var declared = DatabaseReader.GetStoredProcedureParameters(connectionString, query);
                if (declared == null)
                {
                    return null;
                }
                names = declared.Keys;
            }
            else
            {
                // This is a case-insensitive substring test. With keys CustomerId and Year and the
                // text "WHERE Id = @customerid", only CustomerId is kept. A key whose "@" form is
                // the start of a longer name in the text also matches.
                names = taskParameters.Keys.Where(k => query.Content.IndexOf("@" + k, StringComparison.OrdinalIgnoreCase) >= 0);
            }

            var mapped = new List<OleDbParameter>();
            foreach (var name in names)
            {
                // The match is case-insensitive, but the name is built from the task parameter's
                // own spelling, so "@customerid" in the text gives "@CustomerId".
                var key = taskParameters.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
                if (key != null)
                {
                    mapped.Add(new OleDbParameter("@" + key, taskParameters[key].Value));
                }
            }
            // The list is empty, not null, when no name finds a task parameter.
            return mapped;
        }

        /// <summary>
        /// The REF CURSOR output arguments of an Oracle procedure.
        /// </summary>
        public static Dictionary<string, OracleDbType> GetRefCursorParameters(string connectionString, Query query)
        {
            if (string.IsNullOrWhiteSpace(connectionString) || query == null || query.Type != CommandType.StoredProcedure)
            {
                return null;
            }

            // Reduces the content to the bare object name in upper case. "[dbo].[Pkg].[GetRows]"
            // loses its brackets, splits on dots and keeps "GETROWS". Upper case matches how
            // Oracle stores unquoted names.
            var name = query.Content.Replace("[", string.Empty).Replace("]", string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault()?.ToUpper();
            var result = new Dictionary<string, OracleDbType>();
            using (DbConnection connection = DatabaseReader.CreateConnection(connectionString))
            {
                connection.Open();
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT ARGUMENT_NAME FROM SYS.ALL_ARGUMENTS WHERE OBJECT_NAME = :name AND DATA_TYPE = 'REF CURSOR'";
                    var nameParameter = command.CreateParameter();
                    nameParameter.ParameterName = "name";
                    // An empty content leaves the name null, which is bound as DBNull. "= NULL"
                    // matches no row, so the result is an empty dictionary.
                    nameParameter.Value = (object)name ?? DBNull.Value;
                    command.Parameters.Add(nameParameter);
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Results are keyed by argument name, so same-named arguments from
                            // several procedures of that name collapse into one entry.
                            result[reader.GetString(0)] = OracleDbType.RefCursor;
                        }
                    }
                }
            }
            return result;
        }
    }
}
