/*
 * Reads deployment metadata through the inherited DataContext and also connects straight to
 * individual company databases over SQL. Connection details for company databases are projected
 * from the stored instance credentials, and their passwords stay encoded until Decode applies
 * TripleDES with a key read from the profile settings. GetDatabasesToAutomaticallyUpdate and
 * GetDatabasesToAutomaticallyUpdateByIds both pass their query to DatabasesWithVersion. That
 * method decodes each password, then calls GetDatabaseVersion to connect and run an embedded
 * script, and drops databases that yield no version. GetDatabases instead calls a stored procedure
 * on the repository's own connection string.
 */
using SELDANOR.Common;
using SELDANOR.Data;
using SELDANOR.Logger;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Platform.Entities.SQL;
using SELDANOR.Platform.Entities.SSS;
using SELDANOR.Security;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using DB = SELDANOR.Platform.Entities.SSS.Database;

namespace SELDANOR.Deploy.Soldavik.DL
{
    public class DatabaseRepository : BasicRepository
    {
        private static Guid AdminApplicationId = Guid.Parse("274C798A-FE3F-4AB2-8074-D344BDAA64B4");

        #region Constructors

        public DatabaseRepository(string connectionString) : base(connectionString)
        {
            //NOTHING
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the HRP admin company database object
        /// </summary>
        /// <param name="decodePassword">Specify whether the password should be decoded (Default=false)</param>
        public CompanyDatabase GetHRPAdminCompanyDatabase(bool decodePassword = false)
        {
            // The admin database is found by the name held in the SAASDatabaseName profile setting
            // together with the fixed company identifier below; if no row matches both, the method
            // returns null.
            var adminDatabaseName = DataContext.ProfileSettings.Where(el => el.Name == "SAASDatabaseName").Select(el => el.Value).FirstOrDefault();
            var modelCompanyId = Guid.Parse("606E4709-B4A1-485C-A05A-C176A306B191");

            var result = DataContext.CompanyDatabases.Where(el => el.DatabaseName == adminDatabaseName && el.CompanyApplication.CompanyId == modelCompanyId).Select(cd => new CompanyDatabase()
            {
                Id = cd.Id,
                Database = cd.DatabaseName,
                Instance = cd.Instance.Name,
                Username = cd.Instance.Username,
                Password = cd.Instance.Password,
                CompanyId = modelCompanyId
            }).FirstOrDefault();

            // The password is returned still encoded unless decodePassword is true; the null check
            // keeps a missing row from reaching Decode.
            if (decodePassword && result != null)
                result.Password = Decode(result.Password);

            return result;
        }

        public string Decode(string text)
        {
            // Blank or whitespace input yields null rather than an empty string, so a missing
            // stored password comes back as null.
            if (string.IsNullOrWhiteSpace(text))
                return null;

            // The key is looked up again on every call, so decoding a list costs one settings
            // query per item; a missing or empty key setting throws HandledException before any
            // decryption is tried.
            var crypto = new CryptoService(CryptoServiceProviderEnum.TripleDES)
            {
                Key = DataContext.ProfileSettings.Where(el => el.Name == "password_encode_key").Select(el => el.Value).FirstOrDefault()
            };
            if (string.IsNullOrEmpty(crypto.Key))
                throw new HandledException("Password encode key not found!");
            return crypto.Decrypt(text);
        }

        public string GetDatabaseVersion(CompanyDatabase database = null, ConnectionData connectionData = null)
        {
            // With both arguments null there is nothing to connect to; when database is given,
            // connectionData is ignored.
            if (database == null && connectionData == null)
                return null;

            System.Version version = null;
            // The script is read from the entry assembly, not from this library, so the running
            // executable must embed Content\GetDatabaseVersion.sql as a resource.
            var gettingVersionSQL = AssemblyHelper.GetAssemblyResourceContent(
                "Content\\GetDatabaseVersion.sql", Assembly.GetEntryAssembly());
            var versionText = string.Empty;

            var connData = new ConnectionData();
            if (database == null)
                connData = connectionData.Clone();
            else
            {
                // Credentials are used exactly as given; DatabasesWithVersion decodes the password
                // before it calls here.
                connData.Database = database.Database;
                connData.Instance = database.Instance;
                connData.Username = database.Username;
                connData.Password = database.Password;
            }

            // An unreachable database yields null rather than an exception.
            if (!connData.CanConnect()) return null;

            versionText = new SqlConnector(connData).RunQueryFirstValue(gettingVersionSQL, null);

            // The first returned value is parsed with System.Version, so text that is not a dotted
            // version, such as "5" alone, throws; a parsed value comes back normalised, e.g.
            // "05.10" is returned as "5.10".
            if (!string.IsNullOrWhiteSpace(versionText))
                version = new System.Version(versionText);

            if (version == null) return null;

            return version.ToString();
        }

        public List<CompanyDatabase> GetDatabasesToAutomaticallyUpdate(Guid applicationId)
        {
            // Every company database whose application matches applicationId is considered, but
            // only those with a readable version are returned.
            return DatabasesWithVersion(DataContext.CompanyDatabases.Where(cd => cd.CompanyApplication.ApplicationId == applicationId));
        }

        public List<CompanyDatabase> GetDatabasesToAutomaticallyUpdateByIds(List<Guid> companyDatabaseIds)
        {
            // A null or empty id list returns null, not an empty list.
            if (companyDatabaseIds == null || !companyDatabaseIds.Any()) return null;

            return DatabasesWithVersion(DataContext.CompanyDatabases.Where(cd => companyDatabaseIds.Contains(cd.Id)));
        }

        /// <summary>
        /// The given company databases with their decoded passwords; those whose version cannot be read are left out.
        /// </summary>
        private List<CompanyDatabase> DatabasesWithVersion(IQueryable<CompanyDatabas> companyDatabases)
        {
            // The projection runs as a single query and copies each instance's stored, still
            // encoded credentials into the item.
            var databases = companyDatabases.Select(cd => new CompanyDatabase()
            {
                Id = cd.Id,
                Database = cd.DatabaseName,
                Instance = cd.Instance.Name,
                Username = cd.Instance.Username,
                Password = cd.Instance.Password,
                CompanyId = cd.CompanyApplication.CompanyId
            }).ToList();

            // The loop walks a copy made by ToList, so removing unversioned entries from databases
            // does not break the enumeration. Each item costs one key lookup in Decode and one
            // live connection in GetDatabaseVersion, and a HandledException from Decode ends the
            // whole call.
            foreach (var db in databases.ToList())
            {
                db.Password = Decode(db.Password);
                var version = GetDatabaseVersion(db);
                if (string.IsNullOrWhiteSpace(version))
                    databases.Remove(db);
                else db.Version = version;
            }

            return databases;
        }

        public List<SELDANOR.Platform.Entities.SQL.Instance> GetSqlInstances()
        {
            return DataContext.SQLInstances.Select(el => new SELDANOR.Platform.Entities.SQL.Instance()
            {
                Id = el.Id,
                Name = el.Name
            }).ToList();
        }

        public SELDANOR.Platform.Entities.SQL.Instance GetSqlInstance(int id)
        {
            return DataContext.SQLInstances.Where(el => el.Id == id).Select(el => new SELDANOR.Platform.Entities.SQL.Instance()
            {
                Id = el.Id,
                Name = el.Name,
                User = el.Username,
                Password = el.Password
            }).FirstOrDefault();
        }

        public List<SELDANOR.Platform.Entities.Deployment.Company> GetSAASSQLInstances()
        {
            // These are platform instances that allow adding databases; the query is not run here
            // but is reused inside the projection below.
            var instances = DataContext.Instances.Where(el => el.AllowAddDatabases == true);

            // Each SQL instance takes the Id of the first such instance with the same name, or
            // Guid.Empty when none matches. The first ToList runs the query and the in-memory
            // Where then drops the Guid.Empty rows, so only SQL instances named like an allowing
            // instance remain, returned as Company objects.
            return DataContext.SQLInstances.Select(el => new SELDANOR.Platform.Entities.Deployment.Company()
            {
                Id = (instances.FirstOrDefault(ins => ins.Name == el.Name) == null ? Guid.Empty : instances.FirstOrDefault(ins => ins.Name == el.Name).Id),
                Name = el.Name
            }).ToList().Where(el => el.Id != Guid.Empty).ToList();

        }

        public List<SELDANOR.Platform.Entities.Deployment.Company> GetCompanies()
        {
            // Only companies not flagged as deleted whose domain is active are returned, sorted by
            // name.
            return DataContext.Companies.Where(el => !el.IsDeleted && el.Domain.IsActive == true).Select(el => new SELDANOR.Platform.Entities.Deployment.Company()
            {
                Id = el.Id,
                Name = el.Name,
                Code = el.Code
            }).OrderBy(el => el.Name).ToList();
        }

        public List<SELDANOR.Platform.Entities.Deployment.Domain> GetActiveDomainsForLicensing()
        {
            // A domain qualifies only if it uses the licensing system, is active, is initialized
            // and is not a trial.
            return DataContext.Domains.Where(el => el.UseLicensingSystem && el.IsActive && el.IsInitialized && !el.IsTrial).Select(el => new SELDANOR.Platform.Entities.Deployment.Domain()
            {
                Id = el.Id,
                Name = el.DomainName
            }).OrderBy(el => el.Name).ToList();
        }

        public string GetDomainNameFromId(Guid domainId)
        {
            // Returns null when no domain has this id.
            return DataContext.Domains.Where(el => el.Id == domainId).Select(el => el.DomainName).FirstOrDefault();
        }

        public List<DB> GetDatabases(Guid companyId)
        {
            List<DB> result = null;

            // Any exception is logged and null is returned, so a null result means either no rows
            // or a failure.
            try
            {
                // Unlike the other methods, this bypasses DataContext and runs the GetDatabases
                // stored procedure on the repository's own connection string.
                SqlConnector sqlConnector = new SqlConnector(new ConnectionData(ConnectionString));

                var param = new List<SqlParameter>();

                param.Add(new SqlParameter("@companyId", companyId));

                sqlConnector.RunAsProcedure = true;

                sqlConnector.RunQuery("GetDatabases",
                    (reader) =>
                    {
                        DB database = new DB();

                        // Each row becomes one DB, using the fallback arguments passed to the
                        // conversions.
                        database.InstanceId = reader["InstanceId"].ToGuid();
                        database.InstanceName = reader["Name"].ToString("");
                        database.Name = reader["DatabaseName"].ToString("");
                        database.SqlInstanceId = reader["SQLInstanceId"].ToInt32(0);
                        database.HasFileTable = reader["HasFileTable"].ToBoolean(false);
                        database.IsAdmin = reader["IsAdmin"].ToBoolean(false);
                        database.IsPM = reader["IsPM"].ToBoolean(false);
                        database.IsTM = reader["IsTM"].ToBoolean(false);

                        // The list is created only on the first row, so a company with no
                        // databases yields null.
                        if (result == null) result = new List<DB>();

                        result.Add(database);

                    }, param);

                return result;
            }
            catch (Exception exc) { Log.Error(exc); return null; }
        }

        #endregion
    }
}
