/*
 * Wraps the company-database repository for the business layer: each call builds a new repository
 * on the base connection string and returns its result unchanged.
 * CleanCompaniesDatabasesApplications adds its own filtering by a flag. The static
 * CanConnectToDatabase uses no repository and only tries to open a SQL connection to the target it
 * is given.
 */
using SELDANOR.Common;
using SELDANOR.Data;
using SELDANOR.Deploy.Web.DAL;
using SELDANOR.Deploy.Web.DomainModel;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using InstallationLog = SELDANOR.Deploy.Web.DomainModel.InstallationLog;
using InstallationComponentItem = SELDANOR.Deploy.Web.DomainModel.InstallationComponentItem;

namespace SELDANOR.Deploy.Web.BL
{
    public class CompanyDatabasesManager : BaseManager
    {
        #region Constructor

        public CompanyDatabasesManager(ConnectionData connectionData) : base(connectionData)
        {
        }
        #endregion

        #region Company databases

        public List<CompanyDatabase> GetCompanyDatabases(Dictionary<Guid, Guid> componentApplications)
        {
            var companyDatabasesRepository = new CompanyDatabasesRepository(this.ConnectionString);

            var companyDatabases = companyDatabasesRepository.GetCompanyDatabases(componentApplications);

            return companyDatabases;
        }

        public void CleanCompaniesDatabasesApplications(List<CompanyDatabase> companyDatabases)
        {
            var companyDatabaseRepository = new CompanyDatabasesRepository(this.ConnectionString);

            // Only databases flagged IsMarkedForCleaning are cleaned, with one repository call
            // each. A null list throws, and an empty list does nothing.
            foreach (var companyDatabase in companyDatabases)
            {
                if (companyDatabase.IsMarkedForCleaning)
                {
                    companyDatabaseRepository.CleanCompanyDatabaseApplications(companyDatabase.CompanyDatabaseId);
                }
            }
        }

        public void SetDatabaseAutomaticUpdate(Guid companyDatabaseId, bool automaticUpdateStatus)
        {
            var companyDatabaseManager = new CompanyDatabasesRepository(this.ConnectionString);

            companyDatabaseManager.SetDatabaseAutomaticUpdate(companyDatabaseId, automaticUpdateStatus);
        }

        public List<InstallationLog> GetCompanyDatabaseLogsByInstallationId(Guid installationId)
        {
            var companyDatabasesRepository = new CompanyDatabasesRepository(this.ConnectionString);

            var logsList = companyDatabasesRepository.GetCompanyDatabaseLogsByInstallationId(installationId);

            return logsList;
        }

        public List<InstallationLog> GetCompanyDatabaseLogsByDatabaseName(string database)
        {
            var companyDatabasesRepository = new CompanyDatabasesRepository(this.ConnectionString);

            var logsList = companyDatabasesRepository.GetCompanyDatabaseLogsByDatabaseName(database);

            return logsList;
        }

        /// <summary>
        /// The identifier and the count are passed to the repository unchanged; the count defaults
        /// to 5.
        /// </summary>
        public List<InstallationComponentItem> GetCompanyDatabaseInstallations(string identifier, int noInstallations = 5)
        {
            var companyDatabasesRepository = new CompanyDatabasesRepository(ConnectionString);

            var installations = companyDatabasesRepository.GetCompanyDatabaseInstallations(identifier, noInstallations);

            return installations;
        }

        /// <summary>
        /// Static, so it needs no manager instance. A null argument throws ArgumentNullException,
        /// while a failure to build or open the connection gives false.
        /// </summary>
        public static bool CanConnectToDatabase(ConnectionData connectionData)
        {
            if (connectionData == null)
            {
                throw new ArgumentNullException(nameof(connectionData));
            }

            try
            {
                using (var connection = new SqlConnection(connectionData.GenerateConnectionString()))
                {
                    connection.Open();
                    // Returning inside the using block still disposes the connection, which closes
                    // it.
                    return true;
                }
            }
            catch
            {
                // Any exception from building or opening the connection ends here as false.
                return false;
            }
        }

        /// <summary>
        /// Fetches the version of the application from the Deploy DB using provided connection data.
        /// </summary>
        public ApplicationVersion GetApplicationVersion(Guid applicationId)
        {
            var companyDatabasesRepository = new CompanyDatabasesRepository(ConnectionString);

            // Besides the admin connection string, the repository also receives the raw
            // BaseConnection data.
            var applicationVersion = companyDatabasesRepository.GetApplicationVersion(applicationId, BaseConnection);

            return applicationVersion;
        }
        #endregion
    }
}
