/*
 * SQL Server connection details (instance, database, credentials) that cross WCF, JSON and
 * LINQ-to-Entities projections, and build the connection strings the data layers open.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Runtime.Serialization;
using SELDANOR.Common;

namespace SELDANOR.Data
{
    [DataContract]
    public class ConnectionData
    {
        public ConnectionData()
        {
        }

        /// <summary>
        /// Reads a SqlClient connection string ("data source=..;initial catalog=..;user id=..;password=..",
        /// the synonyms server/database/uid/pwd too).
        /// </summary>
        public ConnectionData(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            Instance = Read(builder, "data source", "server", "address", "addr", "network address");
            Database = Read(builder, "initial catalog", "database");
            Username = Read(builder, "user id", "uid", "user");
            Password = Read(builder, "password", "pwd");
        }

        public ConnectionData(string instance, string database, string username, string password)
        {
            Instance = instance;
            Database = database;
            Username = username;
            Password = password;
        }

        [DataMember]
        public string Instance { get; set; }

        [DataMember]
        public string Database { get; set; }

        [DataMember]
        public string Username { get; set; }

        [DataMember]
        public string Password { get; set; }

        /// <summary>
        /// True when a connection to the database opens.
        /// </summary>
        public bool CanConnect()
        {
            try
            {
                using (var connection = new SqlConnection(GenerateConnectionString()))
                {
                    connection.Open();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public ConnectionData Clone()
        {
            return (ConnectionData)MemberwiseClone();
        }

        /// <summary>
        /// A SqlClient connection string; without the database when includeDatabase is false. With a
        /// provider (OLE DB: SQLOLEDB, OraOLEDB.Oracle) the string starts with "provider=..;".
        /// </summary>
        public string GenerateConnectionString(bool includeDatabase = true, string provider = null)
        {
            if (!string.IsNullOrEmpty(provider))
            {
                if (provider.IndexOf("Oracle", StringComparison.OrdinalIgnoreCase) >= 0)
                    return "provider=" + provider + ";" + string.Format(Constants.ConnectionStringOracleTemplate, Instance, Username, Password);
                return string.Format("provider={0};data source={1};{2}user id={3};password={4};", provider, Instance,
                    includeDatabase ? "initial catalog=" + Database + ";" : "", Username, Password);
            }
            if (!includeDatabase)
                return string.Format(Constants.ConnectionStringNoDatabaseTemplate, Instance, Username, Password);
            return string.Format(Constants.ConnectionStringSimpleTemplate, Instance, Database, Username, Password);
        }

        static string Read(DbConnectionStringBuilder builder, params string[] keys)
        {
            foreach (var key in keys)
            {
                object value;
                if (builder.TryGetValue(key, out value))
                    return Convert.ToString(value);
            }
            return null;
        }
    }
}
