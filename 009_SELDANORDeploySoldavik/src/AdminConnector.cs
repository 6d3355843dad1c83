/*
 * Builds deployment data from the admin database: a ClientPackage for an install request, and
 * lists of company databases to update, looked up either for an application or from explicit ids.
 * Each method turns the caller's ConnectionData into an admin connection string with
 * Configuration.GetConnectionString and then queries a repository on that string. The two list
 * methods follow the same shape. They build a SecurityManager on the connection, fetch rows, and
 * drop repeated Instance/Database pairs. They return null instead of an empty list when nothing
 * comes back.
 */
using SELDANOR.Common;
using SELDANOR.Data;
using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.Logger;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Platform.Entities.Deployment.Requests;
using SELDANOR.Projects.DM;
using SELDANOR.Web;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELDANOR.Deploy.Soldavik
{
    public class AdminConnector
    {
        #region Public methods

        public static ClientPackage GetClientPackageInfo(ApplicationInstallRequest request)
        {
            ClientPackage info = new ClientPackage();

            info.ApplicationId = request.ApplicationId;

            // The connection string is built even when the stage lookup below is skipped.
            var adminConnString = Configuration.GetConnectionString(request.ConnectionData);

            info.ApplicationVersionId = request.ApplicationVersionId;

            // The stage is read only when the admin connection is reachable and logging is not
            // skipped; otherwise StageId and Branch keep their default values.
            if (request.ConnectionData.CanConnect() && !request.SkipLogging)
            {
                Stage stage = new EnvironmentsRepository(adminConnString)
                    .GetEnvironmentStage(request.EnvironmentId);

                info.StageId = stage.Id;
                info.Branch = stage.Branch;
            }

            return info;
        }

        /// <summary>
        /// Retrieves databases created for a given application
        /// </summary>
        /// <param name="applicationId">Application id.</param>
        /// <param name="connectionData">Connection information (admin database)</param>
        /// <returns>List of company databases associated with the current application.</returns>
        public static List<CompanyDatabase> GetDatabasesByApplication(Guid applicationId, ConnectionData connectionData)
        {
            List<CompanyDatabase> databaseList = null;

            var adminConnString = Configuration.GetConnectionString(connectionData);

            //Temporal while all instances get updated
            new SELDANOR.Security.SecurityManager(adminConnString);

            var databases = new DatabaseRepository(adminConnString)
                .GetDatabasesToAutomaticallyUpdate(applicationId);

            // The list is created only when at least one row came back, so a caller gets null
            // rather than an empty list when there are no databases.
            if (databases != null && databases.Count > 0)
            {
                databaseList = new List<CompanyDatabase>();
            }

            // The null-coalesce keeps the loop from throwing on a null result; with no rows the
            // body never runs, so the still-null databaseList is never touched.
            foreach (var db in databases ?? new List<CompanyDatabase>())
            {
                // Rows are unique by Instance and Database together, and the first one seen wins.
                // For example, rows (A,X), (A,X), (B,X) give two entries.
                if (!databaseList.Any(el => el.Instance == db.Instance && el.Database == db.Database))
                {
                    databaseList.Add(db);
                }
            }

            return databaseList;
        }

        /// <summary>
        /// Retrieves databases by ids
        /// </summary>
        /// <param name="databasesToRun">List of IDs to be retrieved from the repository.</param>
        /// <param name="connectionData">Connection information (admin database)</param>
        /// <returns>List of company databases associated with the current application.</returns>
        public static List<CompanyDatabase> GetDatabasesByIds(List<DatabasesToRun> databasesToRun, ConnectionData connectionData)
        {
            // A null or empty request returns null before any connection string is built or query
            // run.
            if (databasesToRun == null || !databasesToRun.Any())
            {
                return null;
            }

            List<CompanyDatabase> databaseList = null;

            var adminConnString = Configuration.GetConnectionString(connectionData);

            //Temporal while all instances get updated
            new SELDANOR.Security.SecurityManager(adminConnString);

            // Only the company database ids are passed on; the other members of each
            // DatabasesToRun entry are not used here.
            List<Guid> databaseIds = databasesToRun
                .Select(el => el.CompanyDatabaseId).ToList();

            var databases = new DatabaseRepository(adminConnString)
                .GetDatabasesToAutomaticallyUpdateByIds(databaseIds);

            if (databases != null && databases.Count > 0)
            {
                databaseList = new List<CompanyDatabase>();
            }

            foreach (var db in databases ?? new List<CompanyDatabase>())
            {
                if (!databaseList.Any(el => el.Instance == db.Instance && el.Database == db.Database))
                {
                    databaseList.Add(db);
                }
            }

            return databaseList;
        }
        #endregion
    }
}
