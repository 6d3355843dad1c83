/*
 * Builds connection strings and ConnectionData for a SQL instance given by numeric id. The
 * instance name, user and password are looked up through DatabaseRepository on the admin
 * connection taken from data.config. The instance-specific string is filled from the admin
 * template.
 */
using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.Platform.Entities.SQL;
using Instance = SELDANOR.Platform.Entities.SQL.Instance;

namespace SELDANOR.Deploy.Soldavik
{
    public class ConnectionHelper
    {
        /// <summary>
        /// An instanceId of zero or less returns the admin connection string itself, and the
        /// database argument is then ignored. For example, instance 3 with no database fills the
        /// template with that instance's name and "HRP.Admin".
        /// </summary>
        public static string GenerateConnectionString(int instanceId, string database = null)
        {
            string adminConnectionString = Configuration.GetAdminConnectionString();
            string baseConnectionString = null;
            if (instanceId > 0)
            {
                DatabaseRepository databaseRepository = new DatabaseRepository(adminConnectionString);
                Instance instanceConnectionData = databaseRepository.GetSqlInstance(instanceId);
                baseConnectionString = Configuration.AdminConnectionStringTemplate.Replace("[INSTANCE]", instanceConnectionData.Name);
                baseConnectionString = baseConnectionString.Replace("[DATABASE]", string.IsNullOrWhiteSpace(database) ? "HRP.Admin" : database);
                baseConnectionString = baseConnectionString.Replace("[USERNAME]", instanceConnectionData.User);
                baseConnectionString = baseConnectionString.Replace("[PASSWORD]", instanceConnectionData.Password);
            }
            return baseConnectionString ?? adminConnectionString;
        }

        public static SELDANOR.Data.ConnectionData GenerateConnectionData(int instanceId, string database)
        {
            // Only negative ids are rejected, so id 0 still reaches GetSqlInstance here, while
            // GenerateConnectionString treats 0 as "use admin". A blank database also returns
            // null.
            if (instanceId < 0 || string.IsNullOrWhiteSpace(database))
            {
                return null;
            }
            SELDANOR.Data.ConnectionData connectionData = new SELDANOR.Data.ConnectionData();

            DatabaseRepository databaseRepository = new DatabaseRepository(Configuration.GetAdminConnectionString());
            Instance sqlInstance = databaseRepository.GetSqlInstance(instanceId);
            connectionData.Instance = sqlInstance.Name;
            connectionData.Database = database;
            connectionData.Username = sqlInstance.User;
            connectionData.Password = sqlInstance.Password;

            return connectionData;
        }
    }
}
