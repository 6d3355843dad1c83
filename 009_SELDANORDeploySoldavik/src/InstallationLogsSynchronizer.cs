/*
 * Keeps the connection string and environment id of the database that installation logs are
 * synchronized from, in a single lazily created instance. Initialize resolves the connection
 * string from the given connection data through Configuration and stores both values. It must run
 * before either value is read.
 */
using System;
using SELDANOR.Data;
using SELDANOR.Logger;
using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.Deploy.Soldavik.PlatformServicesServiceReference;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Web;

namespace SELDANOR.Deploy.Soldavik
{
    /// <summary>
    /// A class for synchronizing installation logs
    /// </summary>
    public class InstallationLogsSynchronizer
    {
        /// <summary>
        /// Instance of this class
        /// </summary>
        private static InstallationLogsSynchronizer instance;

        /// <summary>
        /// Gets the instance of this class
        /// </summary>
        public static InstallationLogsSynchronizer Instance
        {
            get
            {
                // Lazy creation; the private constructor makes this the only place an instance
                // comes from.
                if (instance == null)
                {
                    instance = new InstallationLogsSynchronizer();
                }

                return instance;
            }
        }

        /// <summary>
        /// Connection string to the database where logs has to be synchronized from
        /// </summary>
        private string connectionString { get; set; }

        /// <summary>
        /// Current environment id
        /// </summary>
        private Guid environmentId { get; set; }

        /// <summary>
        /// Private constructor
        /// </summary>
        private InstallationLogsSynchronizer()
        {
        }

        /// <summary>
        /// Initializes the log synchronizer
        /// </summary>
        /// <param name="connectionData">Connection data of the database where logs has to be synchronized from</param>
        /// <param name="environmentId">Current environment id</param>
        public void Initialize(ConnectionData connectionData, Guid environmentId)
        {
            // Writes through the static field rather than through this; the instance can only be
            // made by the getter, so both refer to the same object.
            instance.connectionString = Configuration.GetConnectionString(connectionData);
            // Stored as given; Guid.Empty is not rejected.
            instance.environmentId = environmentId;
        }
    }
}
