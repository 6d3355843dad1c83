/*
 * Base class for the managers. It holds the client's connection data and turns it into a SQL
 * Server connection string by filling the placeholders of the AdminEntities template from app
 * configuration. It also says where the client JSON file lives: a config folder beside the
 * executing assembly, plus a file name read from appSettings.
 */
using SELDANOR.Common;
using SELDANOR.Data;
using System;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace SELDANOR.Deploy.Web.BL
{
    public class BaseManager
    {
        #region Properties

        public ConnectionData BaseConnection { get; private set; }

        /// <summary>
        /// Gets the connection string used to connect to the database
        /// </summary>
        public string ConnectionString
        {
            get
            {
                if (BaseConnection == null)
                {
                    return null;
                }

                // The string is rebuilt on every read, so a change to the template takes effect
                // without recreating the manager. Derived managers pass this value to their
                // repositories.
                return GenerateConnectionString(this.BaseConnection);
            }
        }

        public static string ClientConfigurationFileName
        {
            get
            {
                return ConfigurationManager.AppSettings["ClientConfigurationFileName"];
            }
        }

        public static string GenerateConnectionString(ConnectionData connectionData)
        {
            if (connectionData == null)
            {
                return null;
            }

            // Example: Instance "SQL01" and Database "Admin" turn
            // "Server=[INSTANCE];Database=[DATABASE]" into "Server=SQL01;Database=Admin". A null
            // field simply removes its placeholder.
            return ConfigurationManager.ConnectionStrings["AdminEntities"].ConnectionString
                    .Replace("[INSTANCE]", connectionData.Instance)
                    .Replace("[DATABASE]", connectionData.Database)
                    .Replace("[USERNAME]", connectionData.Username)
                    .Replace("[PASSWORD]", connectionData.Password);
        }
        #endregion

        #region Constructor

        public BaseManager(ConnectionData baseConnection)
        {
            BaseConnection = baseConnection;
        }

        /// <summary>
        /// This is evaluated once, when the type is first used, from the assembly's location on
        /// disk.
        /// </summary>
        public static readonly string ConfigurationFolderPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "config");
        #endregion
    }
}
