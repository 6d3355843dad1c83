using SELDANOR.Data;
using System;
using System.Data.SqlClient;

namespace SELDANOR.Automation.Sql.PackageInstallers
{
    public static class Helper
    {
        /// <summary>
        /// Creates the database through master when missing and sets TRUSTWORTHY ON on the new
        /// database; an existing database is left as it is.
        /// </summary>
        public static void CreateDatabase(ConnectionData connectionData)
        {
            if (connectionData == null)
                throw new ArgumentNullException("connectionData");

            var masterConnectionData = connectionData.Clone();
            // The target database may not exist yet, so the connection goes to master.
            masterConnectionData.Database = "master";

            using (var connection = new SqlConnection(masterConnectionData.GenerateConnectionString(true)))
            {
                connection.Open();

                // A null name is treated as empty.
                var database = connectionData.Database ?? string.Empty;
                var cmd = connection.CreateCommand();
                // Closing brackets are doubled so a name containing "]" stays inside the bracketed
                // identifier; the existence check matches the name with or without brackets.
                cmd.CommandText = string.Format("IF (NOT EXISTS (SELECT * FROM master.dbo.sysdatabases WHERE ('[' + name + ']' = @name OR name = @name))) BEGIN CREATE DATABASE [{0}]; ALTER DATABASE [{0}] SET TRUSTWORTHY ON END", database.Replace("]", "]]"));
                cmd.Parameters.AddWithValue("@name", database);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
