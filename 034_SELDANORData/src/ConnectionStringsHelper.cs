/*
 * Reads the store connection string out of an Entity Framework connection string in the
 * application's configuration.
 */
using System.Configuration;
using System.Data.Entity.Core.EntityClient;

namespace SELDANOR.Data
{
    public static class ConnectionStringsHelper
    {
        /// <summary>
        /// The "provider connection string" part of the named EF connection string.
        /// </summary>
        public static string GenerateFromEFConnectionString(string connectionStringName)
        {
            var entry = ConfigurationManager.ConnectionStrings[connectionStringName];
            if (entry == null)
                throw new ConfigurationErrorsException("Connection string '" + connectionStringName + "' not found.");
            return new EntityConnectionStringBuilder(entry.ConnectionString).ProviderConnectionString;
        }
    }
}
