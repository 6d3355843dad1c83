/*
 * Checks whether a database with a given name exists on a SQL Server instance. It queries
 * sys.databases over a server-level connection that names no database.
 */
using SELDANOR.Data;
using SELDANOR.Deploy.Web.DomainModel;
using System;
using System.Data.SqlClient;

namespace SELDANOR.Deploy.Web.BL
{
    public class DatabasesManager
    {
        /// <summary>
        /// Created once and reused by every call; GetConnection reopens it whenever it is not open.
        /// </summary>
        private static SqlConnection connection;

        public static bool CheckIfDatabaseExists(ConnectionData connectionData)
        {
            bool exists = false;
            string query = "SELECT database_id FROM sys.databases WHERE Name = @databaseName;";
            var connection = GetConnection(new SQLInstance()
            {
                Instance = connectionData.Instance,
                Password = connectionData.Password,
                Username = connectionData.Username
            });

            using (SqlCommand command = new SqlCommand(query, connection))
            {
                command.Parameters.AddWithValue("@databaseName", (object)connectionData.Database ?? DBNull.Value);
                // ExecuteScalar gives null when no row matches, so a missing database leaves
                // dbExists at 0. A found database_id such as 5 gives true.
                object db_id = command.ExecuteScalar();
                int dbExists = 0;

                if (db_id != null)
                {
                    int.TryParse(db_id.ToString(), out dbExists);
                }

                exists = dbExists > 0;
            }

            // Closing the connection returns it to the pool; each call builds one for its own instance.
            connection.Close();
            return exists;
        }

        private static SqlConnection GetConnection(SQLInstance instance)
        {
            connection = new SqlConnection(String.Format("Server={0};Database=;User Id={1};Password={2}", instance.Instance, instance.Username, instance.Password));
            if (connection.State != System.Data.ConnectionState.Open)
            {
                connection.Open();
            }

            return connection;
        }
    }
}
