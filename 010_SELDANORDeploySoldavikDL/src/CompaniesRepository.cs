/*
 * Reads and writes companies, domains, company-application links and their databases through the
 * DataContext inherited from BasicRepository. Results are projected into platform Deployment
 * entities for callers. Queries skip soft-deleted companies and databases not marked as
 * initialized. Several methods return null, 0, an empty string or Guid.Empty instead of throwing
 * when input is blank or nothing matches. Writes go through SaveChanges on the same context,
 * except company deletion, which runs a stored procedure over a separate SqlConnector.
 */
using SELDANOR.Data;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Projects.DM;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Transactions;

namespace SELDANOR.Deploy.Soldavik.DL
{
    public class CompaniesRepository : BasicRepository
    {
        /// <summary>
        /// Application id whose database name GetCompanies reports as a company's Code; it is
        /// compared against CompanyApplication.ApplicationId.
        /// </summary>
        private Guid tmAppId = new Guid("27CDC04D-2046-4B61-9268-4849C29DE2EE");

        public CompaniesRepository(string connectionString)
            : base(connectionString)
        {
        }

        public List<SELDANOR.Platform.Entities.Deployment.Company> GetCompanies()
        {
            // Code is the DatabaseName of one of the company's databases under tmAppId, falling
            // back to the company's stored Code when it has none. Deleted companies are skipped,
            // and results are sorted by name.
            return DataContext.Companies.Where(el => !el.IsDeleted).Select(el => new SELDANOR.Platform.Entities.Deployment.Company { Id = el.Id, Name = el.Name, Code = DataContext.CompanyDatabases.Where(cd => cd.CompanyApplication.CompanyId == el.Id && cd.CompanyApplication.ApplicationId == tmAppId).Select(cd => cd.DatabaseName).FirstOrDefault() ?? el.Code }).OrderBy(el => el.Name).ToList();
        }

        public List<SELDANOR.Platform.Entities.Deployment.Company> GetDomains()
        {
            // Domains reuse the Company shape: Id is the domain Id, Name is its DomainName, and
            // Code is left unset; only active domains are returned.
            return DataContext.Domains.Where(el => el.IsActive).Select(el => new SELDANOR.Platform.Entities.Deployment.Company { Id = el.Id, Name = el.DomainName }).OrderBy(el => el.Name).ToList();
        }

        public List<UserLicensesInvoiceDates> GetCIFs()
        {
            // Distinct collapses companies that share a CIF into one entry; deleted companies and
            // companies with no CIF are excluded.
            return DataContext.Companies.Where(el => el.IsDeleted == false && el.CIF != null).Select(el => new UserLicensesInvoiceDates() { CIF = el.CIF }).Distinct().ToList();
        }

        public List<CompanyDatabas> GetCompanyDatabases(Guid companyId)
        {
            // Only databases whose IsInitialized is explicitly true are listed; null counts as not
            // initialized.
            return DataContext.CompanyDatabases.Where(el => el.CompanyApplication.CompanyId == companyId && el.IsInitialized.HasValue && el.IsInitialized.Value).OrderBy(el => el.DatabaseName).ToList();
        }

        public CompanyDatabas GetCompanyDatabase(string companyName, string databaseName)
        {
            // Matches by company name rather than id, so if two companies share a name any
            // matching database may come back; returns null when none matches.
            return DataContext.CompanyDatabases.Where(el => el.CompanyApplication.Company.Name == companyName && el.DatabaseName == databaseName && el.IsInitialized.HasValue && el.IsInitialized.Value).FirstOrDefault();
        }

        public int GetCompanyDatabaseInstanceId(string instanceName)
        {
            SQLInstance instance = DataContext.SQLInstances.Where(el => el.Name == instanceName).FirstOrDefault();
            // Returns 0 to tell the caller the instance name is unknown.
            if (instance == null)
                return 0;

            return instance.Id;
        }

        public List<SELDANOR.Platform.Entities.Deployment.AdminUser> GetCompanyUsers(Guid companyId, string databases)
        {
            // Returns null, not an empty list, when companyId is empty or databases is blank.
            if (companyId == Guid.Empty || String.IsNullOrWhiteSpace(databases))
                return null;

            // Each access row yields one user, and Distinct removes repeats of the same Id, Name
            // and Email when a user has several accesses. Email comes from one of the user's
            // UserEmails rows, or is null.
            return DataContext.UserApplicationsAccesses.Where(el => el.CompanyApplication.CompanyId == companyId).Select(el => new SELDANOR.Platform.Entities.Deployment.AdminUser { Id = el.User.Id, Name = el.User.FirstName + " " + el.User.LastName, Email = DataContext.UserEmails.Where(u => u.UserId == el.User.Id).Select(u => u.Email).FirstOrDefault() }).Distinct().OrderBy(el => el.Name).ToList();
        }

        public SELDANOR.Platform.Entities.Deployment.AdminUser GetUserById(Guid id)
        {
            // A new, independent ReadUncommitted transaction lets this read see rows other
            // transactions have not yet committed, and keeps it out of any ambient transaction.
            TransactionOptions transactionOptions = new TransactionOptions();
            transactionOptions.IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted;
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.RequiresNew, transactionOptions))
            {
                // Only an active address whose Type is "email" in any casing counts. Name is not
                // filled in, and null is returned when nothing matches.
                SELDANOR.Platform.Entities.Deployment.AdminUser user = DataContext.UserEmails.Where(ue => ue.UserId == id && ue.IsActive && ue.Type.ToLower() == "email").Select(el => new SELDANOR.Platform.Entities.Deployment.AdminUser { Id = el.UserId, Email = el.Email }).FirstOrDefault();
                // Complete is called before returning so the scope ends normally rather than
                // rolling back.
                scope.Complete();
                return user;
            }
        }

        public Guid AttachDatabaseToCompany(string databaseName, Guid companyId, Guid applicationId, Guid instanceId)
        {
            // Guid.Empty signals failure for a blank name or an unknown company, and nothing is
            // saved in either case.
            if (String.IsNullOrWhiteSpace(databaseName))
                return Guid.Empty;

            Company company = DataContext.Companies.Where(el => el.Id == companyId).FirstOrDefault();
            if (company == null)
                return Guid.Empty;

            // A missing company-application link is created and added through the company's
            // collection, so the single SaveChanges below inserts it together with the database
            // row.
            CompanyApplication companyApp = company.CompanyApplications.Where(el => el.ApplicationId == applicationId).FirstOrDefault();
            if (companyApp == null)
            {
                Guid companyAppId = Guid.NewGuid();
                companyApp = new CompanyApplication { Id = companyAppId, CompanyId = companyId, ApplicationId = applicationId };
                company.CompanyApplications.Add(companyApp);
            }

            Guid dbId = Guid.NewGuid();
            // IsInitialized is set to true so GetCompanyDatabases and GetCompanyDatabase will
            // return the new row; DateAdded uses local server time.
            DataContext.CompanyDatabases.Add(new SELDANOR.Deploy.Soldavik.DL.CompanyDatabas { Id = dbId, DatabaseName = databaseName, CompanyApplicationId = companyApp.Id, InstanceId = instanceId, IsInitialized = true, DateAdded = DateTime.Now });
            DataContext.SaveChanges();

            return dbId;
        }

        public Guid GetModelCompanyDomain()
        {
            // Picks a domain holding any standard company; returns Guid.Empty when none exists.
            return DataContext.Domains.Where(el => el.Companies.Any(c => c.IsStandard)).Select(el => el.Id).FirstOrDefault();
        }

        public Guid CreateCompany(string companyName, Guid domainId)
        {
            // Blank names and unknown domains give Guid.Empty without saving anything.
            if (String.IsNullOrWhiteSpace(companyName))
                return Guid.Empty;

            var domain = DataContext.Domains.Where(el => el.Id == domainId).FirstOrDefault();
            if (domain == null)
                return Guid.Empty;

            Guid companyId = Guid.NewGuid();
            // The new company takes its UserId from the domain and starts with Code equal to its
            // name. GetCompanies shows that name as Code until a tmAppId database is attached.
            DataContext.Companies.Add(new SELDANOR.Deploy.Soldavik.DL.Company
            {
                Id = companyId,
                Name = companyName,
                DomainId = domainId,
                UserId = domain.UserId,
                AutomaticUpdate = true,
                IsDeleted = false,
                Code = companyName,
                DateCreated = DateTime.Now
            });
            DataContext.SaveChanges();

            return companyId;
        }

        public void DeleteCompany(ConnectionData connectionData, Guid companyId)
        {
            // Does nothing when connectionData is null.
            if (connectionData == null)
                return;

            SqlConnector connector = new SqlConnector(connectionData);
            // RunAsProcedure is set before RunQuery so "DeleteCompany" is executed as a stored
            // procedure; the id is passed as a string.
            connector.RunAsProcedure = true;
            connector.RunQuery("DeleteCompany", new List<SqlParameter>() { new SqlParameter("@companyId", companyId.ToString()) });
        }

        public string GetDomainName(string domainId)
        {
            if (String.IsNullOrWhiteSpace(domainId))
                return String.Empty;

            // Guid.Parse throws FormatException for non-blank text that is not a GUID; a valid id
            // with no matching domain yields null.
            Guid domainID = Guid.Parse(domainId);
            return DataContext.Domains.Where(el => el.Id == domainID).Select(el => el.DomainName).FirstOrDefault();
        }
    }
}
