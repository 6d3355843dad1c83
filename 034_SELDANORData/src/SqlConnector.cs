/*
 * Runs T-SQL text or stored procedures against the database of a ConnectionData over
 * System.Data.SqlClient, one connection per call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace SELDANOR.Data
{
    public class SqlConnector
    {
        public SqlConnector(ConnectionData connectionData)
        {
            ConnectionData = connectionData;
        }

        internal ConnectionData ConnectionData { get; private set; }

        /// <summary>
        /// When true the text passed in is the name of a stored procedure.
        /// </summary>
        public bool RunAsProcedure { get; set; }

        /// <summary>
        /// Seconds a command may run; 0 waits without limit (backups and restores).
        /// </summary>
        internal int CommandTimeout { get; set; } = 30;

        /// <summary>
        /// Runs the query and discards any rows.
        /// </summary>
        public void RunQuery(string sql, List<SqlParameter> parameters = null)
        {
            Execute(sql, parameters, command => command.ExecuteNonQuery());
        }

        /// <summary>
        /// Calls onRow after each successful Read() of the first result set; the callback may read
        /// further itself (Read, NextResult).
        /// </summary>
        public void RunQuery(string sql, Action<SqlDataReader> onRow, List<SqlParameter> parameters = null)
        {
            Execute(sql, parameters, command =>
            {
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        onRow(reader);
                }
                return 0;
            });
        }

        /// <summary>
        /// The first column of the first row as text; null when there is no row or it is NULL.
        /// </summary>
        public string RunQueryFirstValue(string sql, List<SqlParameter> parameters = null)
        {
            return Execute(sql, parameters, command =>
            {
                var value = command.ExecuteScalar();
                return value == null || value == DBNull.Value ? null : Convert.ToString(value);
            });
        }

        T Execute<T>(string sql, List<SqlParameter> parameters, Func<SqlCommand, T> run)
        {
            using (var connection = new SqlConnection(ConnectionData.GenerateConnectionString()))
            using (var command = new SqlCommand(sql, connection))
            {
                command.CommandType = RunAsProcedure ? CommandType.StoredProcedure : CommandType.Text;
                command.CommandTimeout = CommandTimeout;
                if (parameters != null)
                    command.Parameters.AddRange(parameters.ToArray());
                connection.Open();
                try
                {
                    return run(command);
                }
                finally
                {
                    command.Parameters.Clear();
                }
            }
        }
    }
}
