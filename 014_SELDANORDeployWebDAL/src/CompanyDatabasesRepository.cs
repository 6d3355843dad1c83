/*
 * Reads company databases, their connection data, their installation items and installation logs
 * from DataContext. It also asks a company database directly, through SqlConnector, which version
 * is deployed on it. GetCompanyDatabases calls GetCompanyDatabaseInstallations once per database
 * to attach its newest installation item. Both log methods merge entries from InstallationLogs and
 * AgentInstallationComponentsLogs into one list sorted by date. Connection passwords are copied
 * from the instance as stored. Decode is a separate call and is not applied to them here.
 */
using SELDANOR.Common;
using SELDANOR.Data;
using SELDANOR.Deploy.Web.DomainModel;
using SELDANOR.Logger;
using SELDANOR.Security;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace SELDANOR.Deploy.Web.DAL
{
    public class CompanyDatabasesRepository : BasicRepository
    {
        /// <summary>
        /// Databases belonging to the application with this id are flagged IsAdmin in
        /// GetCompanyDatabases.
        /// </summary>
        private static readonly Guid AdminApplicationId = Guid.Parse("274C798A-FE3F-4AB2-8074-D344BDAA64B4");

        /// <summary>
        /// Creates a CompanyDatabasesRepository object
        /// </summary>
        public CompanyDatabasesRepository(string connectionString)
            : base(connectionString)
        { }


        /// <summary>
        /// Decodes a password
        /// </summary>
        /// <param name="text">Encoded password</param>
        public string Decode(string text)
        {
            // Null, empty or whitespace input returns null before the key is read.
            if (string.IsNullOrWhiteSpace(text))
                return null;

            var encoder = new CryptoService(CryptoServiceProviderEnum.TripleDES);
            encoder.Key = CryptoKey;

            // An empty key throws HandledException before anything is decrypted. TripleDES is the
            // algorithm used.
            if (string.IsNullOrEmpty(encoder.Key)) throw new HandledException("Password encode key not found!");

            return encoder.Decrypt(text);
        }


        /// <summary>
        /// Clean CompanyDatabaseApplications records
        /// </summary>
        /// <param name="companyDatabaseId">CompanyDatabase id data</param>
        public void CleanCompanyDatabaseApplications(Guid companyDatabaseId)
        {
            // The whole cleanup is done by this DataContext method.
            DataContext.CleanCompanyDatabaseApplications(companyDatabaseId);
        }

        /// <summary>
        /// Returns the company databases of the given applications.
        /// </summary>
        /// <param name="componentApplications">Component id → application id</param>
        public List<DomainModel.CompanyDatabase> GetCompanyDatabases(Dictionary<Guid, Guid> componentApplications)
        {
            var result = new List<DomainModel.CompanyDatabase>();
            // A null map gives an empty list, not null.
            if (componentApplications == null)
                return result;

            foreach (var componentApplication in componentApplications)
            {
                var componentId = componentApplication.Key;
                var applicationId = componentApplication.Value;

                // This runs one query per map entry, and every database of the application is
                // tagged with that entry's component id. If two components map to the same
                // application, its databases appear twice, once under each component id.
                var databases = DataContext.CompanyDatabases.Where(cd => cd.CompanyApplication.ApplicationId == applicationId)
                    .OrderBy(cd => cd.DatabaseName)
                    .Select(cd => new DomainModel.CompanyDatabase()
                    {
                        CompanyDatabaseId = cd.Id,
                        DatabaseName = cd.DatabaseName,
                        DatabaseVersion = cd.Version,
                        AutomaticUpdate = cd.CompanyApplication.Company.AutomaticUpdate,
                        ComponentId = componentId,
                        IsAdmin = cd.CompanyApplication.ApplicationId == AdminApplicationId,
                        ConnectionData = new ConnectionData()
                        {
                            Instance = cd.Instance.Name,
                            Database = cd.DatabaseName,
                            Username = cd.Instance.Username,
                            Password = cd.Instance.Password
                        }
                    }).ToList();

                // Each database costs one more query, which asks for only the newest item whose
                // identifier matches the database name. The item is null when there is none.
                foreach (var database in databases)
                    database.InstallationComponentItem = GetCompanyDatabaseInstallations(database.DatabaseName, 1).FirstOrDefault();

                result.AddRange(databases);
            }

            return result;
        }

        /// <summary>
        /// Sets the automatic update flag of the company that owns the given database.
        /// </summary>
        public void SetDatabaseAutomaticUpdate(Guid companyDatabaseId, bool automaticUpdate)
        {
            // AutomaticUpdate belongs to the company, so the change applies to every database of
            // that company. GetCompanyDatabases reads it from the company too.
            var company = DataContext.CompanyDatabases.Where(cd => cd.Id == companyDatabaseId).Select(cd => cd.CompanyApplication.Company).FirstOrDefault();
            if (company == null)
                throw new HandledException("Company database not found!");

            company.AutomaticUpdate = automaticUpdate;
            DataContext.SaveChanges();
        }

        /// <summary>
        /// Returns the log entries (installation and agent logs) of the given installation.
        /// </summary>
        public List<DomainModel.InstallationLog> GetCompanyDatabaseLogsByInstallationId(Guid installationId)
        {
            var logs = DataContext.InstallationLogs.Where(il => il.InstallationId == installationId)
                        .Select(il => new DomainModel.InstallationLog()
                        {
                            Id = il.Id,
                            InstallationId = il.InstallationId,
                            Date = il.Date,
                            Message = il.Message,
                            Type = il.Type
                        })
                        .ToList();

            // Agent log entries are matched through their agent installation component to its
            // installation component's InstallationId. Their InstallationId is set from the
            // parameter.
            var logsAgents = DataContext.AgentInstallationComponentsLogs.Where(aicl => aicl.AgentInstallationComponent.InstallationComponent.InstallationId == installationId)
                        .Select(aicl => new DomainModel.InstallationLog()
                        {
                            Id = aicl.Id,
                            InstallationId = installationId,
                            Date = aicl.Date,
                            Message = aicl.Message,
                            Type = aicl.Type
                        })
                        .ToList();

            // The two sets are merged into one list in ascending date order. Union drops entries
            // that count as equal under InstallationLog's equality.
            return logs.Union(logsAgents).OrderBy(el => el.Date).ToList();
        }

        /// <summary>
        /// Returns the HRP admin database: profile setting SAASDatabaseName of the model company.
        /// </summary>
        public DomainModel.CompanyDatabase GetHRPAdminCompanyDatabase()
        {
            // The admin database name is read from the SAASDatabaseName profile setting. The
            // database must also belong to the fixed company id below.
            var adminDatabaseName = DataContext.ProfileSettings.Where(el => el.Name == "SAASDatabaseName").Select(el => el.Value).FirstOrDefault();
            var modelCompanyId = Guid.Parse("606E4709-B4A1-485C-A05A-C176A306B191");

            // The result is null when no database matches. IsAdmin is always true here, and
            // AutomaticUpdate and ComponentId are left unset.
            return DataContext.CompanyDatabases.Where(cd => cd.DatabaseName == adminDatabaseName && cd.CompanyApplication.CompanyId == modelCompanyId)
                .Select(cd => new DomainModel.CompanyDatabase()
                {
                    CompanyDatabaseId = cd.Id,
                    DatabaseName = cd.DatabaseName,
                    DatabaseVersion = cd.Version,
                    IsAdmin = true,
                    ConnectionData = new ConnectionData()
                    {
                        Instance = cd.Instance.Name,
                        Database = cd.DatabaseName,
                        Username = cd.Instance.Username,
                        Password = cd.Instance.Password
                    }
                }).FirstOrDefault();
        }

        /// <summary>
        /// Returns the log entries of the latest installation for the company database with the given name.
        /// </summary>
        /// <param name="database">Database name</param>
        /// <returns>Log entries for the database.</returns>
        public List<DomainModel.InstallationLog> GetCompanyDatabaseLogsByDatabaseName(string database)
        {
            // The newest entry whose Tags contain the name is picked independently from each log
            // table. The two can belong to different runs.
            var lastLogEntry = DataContext.InstallationLogs.Where(el => el.Tags.Contains(database)).OrderByDescending(el => el.Date).FirstOrDefault();
            var lastAgentLogEntry = DataContext.AgentInstallationComponentsLogs.Where(el => el.Tags.Contains(database)).OrderByDescending(el => el.Date).FirstOrDefault();

            // The result is null, not an empty list, when neither table has a matching entry.
            if (lastLogEntry == null && lastAgentLogEntry == null)
                return null;

            var logs = new List<DomainModel.InstallationLog>();

            if (lastLogEntry != null)
            {
                // Installation logs are narrowed to the installation of the newest entry, and the
                // agent logs below are narrowed to its agent installation component.
                // InstallationId is not filled in these projections.
                logs = DataContext.InstallationLogs.Where(il => il.Tags.Contains(database) && il.InstallationId == lastLogEntry.InstallationId)
                        .OrderBy(il => il.Date)
                        .Select(il => new DomainModel.InstallationLog()
                        {
                            Id = il.Id,
                            Date = il.Date,
                            Message = il.Message,
                            Type = il.Type
                        })
                        .Distinct()
                        .ToList();
            }

            var logsAgents = new List<DomainModel.InstallationLog>();

            if (lastAgentLogEntry != null)
            {
                logsAgents = DataContext.AgentInstallationComponentsLogs.Where(aicl => aicl.Tags.Contains(database) && aicl.AgentInstallationComponentId == lastAgentLogEntry.AgentInstallationComponentId)
                        .OrderBy(aicl => aicl.Date)
                        .Select(aicl => new DomainModel.InstallationLog()
                        {
                            Id = aicl.Id,
                            Date = aicl.Date,
                            Message = aicl.Message,
                            Type = aicl.Type
                        })
                        .Distinct()
                        .ToList();
            }

            // The two lists are merged, deduplicated by InstallationLog equality and sorted by
            // date ascending.
            return logs.Union(logsAgents).OrderBy(el => el.Date).ToList();
        }

        /// <summary>
        /// Returns the latest component items for the given identifier.
        /// </summary>
        /// <param name="identifier">Database name</param>
        /// <returns>Latest component items.</returns>
        public List<DomainModel.InstallationComponentItem> GetCompanyDatabaseInstallations(string identifier, int noInstallations = 5)
        {
            // Identifiers are compared case-insensitively. Items are sorted newest first and cut
            // to noInstallations, so with seven matching items and the default of 5, the five
            // newest come back.
            return DataContext.InstallationComponentItems
                .Where(el => el.Identifier.Equals(identifier, StringComparison.InvariantCultureIgnoreCase))
                .OrderByDescending(el => el.Date)
                .Take(noInstallations)
                .Select(el => new DomainModel.InstallationComponentItem()
                {
                    Id = el.Id,
                    InstallationComponentId = el.InstallationComponentId,
                    Date = el.Date,
                    Status = (DomainModel.InstallationStatus)el.Status,
                    Version = el.Version,
                    Identifier = el.Identifier,
                    InstallationId = el.InstallationComponent.InstallationId,
                    UserName = el.InstallationComponent.Installation.UserName
                }).ToList();
        }

        /// <summary>
        /// Runs the stored procedure [Deploy].[GetDatabaseComponentsInfo] with the application id
        /// against the database in connectionData. Any failure returns null.
        /// </summary>
        public DomainModel.ApplicationVersion GetApplicationVersion(Guid applicationId, ConnectionData connectionData)
        {
            try
            {
                var version = new DomainModel.ApplicationVersion();
                var providedDB = new SqlConnector(connectionData);

                providedDB.RunAsProcedure = true;

                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(new SqlParameter("@applicationId", applicationId));

                providedDB.RunQuery("[Deploy].[GetDatabaseComponentsInfo]", (reader) =>
                {
                    // The first result set gives the version and installation id. A null version
                    // throws, and that exception is caught below, so the caller gets null.
                    version.Version = DataConverter.ToString(reader["Version"], null);

                    if (version.Version == null)
                        throw new HandledException("There is no successful installation on the current application!");

                    version.InstallationId = DataConverter.ToGuid(reader["InstallationId"]);

                    // NextResult moves to the second result set. Each row of that set becomes one
                    // component with its id, name and version.
                    reader.NextResult();
                    version.Components = new List<DomainModel.Component>();

                    while (reader.Read())
                    {
                        version.Components.Add(new DomainModel.Component()
                        {
                            Id = DataConverter.ToGuid(reader["Id"]),
                            Name = DataConverter.ToString(reader["Name"], ""),
                            Version = DataConverter.ToString(reader["Version"], "")
                        });
                    }
                }, parameters);

                return version;
            }
            catch (Exception ex)
            {
                // Every exception, including the one for no successful installation, is logged and
                // turned into a null result.
                Log.Error(ex);
                return null;
            }
        }

    }
}
