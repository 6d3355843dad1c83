/*
 * Entity Framework context for the admin database, with one DbSet per table and wrappers for two
 * stored functions. The model is database-first: OnModelCreating refuses Code First, so the
 * connection string has to carry the model mapping. SaveChanges turns entity validation failures
 * into one exception whose message lists every failing property. BasicRepository builds an
 * instance lazily from a connection string.
 */
namespace SELDANOR.Deploy.Web.DAL
{
    using SELDANOR.Common.Extensions;
    using System.Data.Entity;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Validation;
    using System.Text;


    public class AdminEntities : DbContext
    {
        /// <summary>
        /// Passes the string straight to DbContext, so it can be a full EF connection string or a
        /// "name=..." reference.
        /// </summary>
        public AdminEntities(string connectionString)
            : base(connectionString)
        {
        }
        /// <summary>
        /// Only validation failures are rewritten here; any other exception from base.SaveChanges,
        /// such as a database update error, propagates unchanged.
        /// </summary>
        public override int SaveChanges()
        {
            try
            {
                return base.SaveChanges();

            }
            catch (DbEntityValidationException e)
            {
                // Builds one line per failing property across all failing entities, so a caller
                // sees every problem at once rather than just the first.
                var sb = new StringBuilder();
                foreach (var eve in e.EntityValidationErrors)
                {

                    foreach (var ve in eve.ValidationErrors)
                    {
                        // Example: a missing required Name gives the line "Name: The Name field is
                        // required.".
                        sb.AppendLine(string.Format("{0}: {1}", ve.PropertyName, ve.ErrorMessage));

                    }
                }

                // The thrown exception's message is the GetAllMessages text followed by the
                // property lines. Callers catching DbEntityValidationException will not see this
                // type, only System.Exception.
                throw new System.Exception(e.GetAllMessages() + sb.ToString());
            }
        }

        /// <summary>
        /// Looks up the connection string called AdminEntities in the application configuration.
        /// </summary>
        public AdminEntities()
            : base("name=AdminEntities")
        {
        }

        /// <summary>
        /// EF calls this only when it builds the model by Code First. Throwing here stops a plain
        /// connection string without mapping metadata from silently producing a different model.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<AgentComponent> AgentComponents { get; set; }

        public virtual DbSet<AgentInstallationComponent> AgentInstallationComponents { get; set; }

        public virtual DbSet<Agent> Agents { get; set; }

        public virtual DbSet<Component> Components { get; set; }

        public virtual DbSet<ComponentSetting> ComponentSettings { get; set; }

        public virtual DbSet<Server> Servers { get; set; }

        public virtual DbSet<SQLInstance> SQLInstances { get; set; }

        public virtual DbSet<AgentInstallationComponentsLog> AgentInstallationComponentsLogs { get; set; }

        public virtual DbSet<InstallationLog> InstallationLogs { get; set; }

        public virtual DbSet<InstalledApplication> InstalledApplications { get; set; }

        public virtual DbSet<ServerEnvironment> ServerEnvironments { get; set; }

        public virtual DbSet<InstalledApplicationComponent> InstalledApplicationComponents { get; set; }

        public virtual DbSet<Profile> Profiles { get; set; }

        public virtual DbSet<ProfileSetting> ProfileSettings { get; set; }

        public virtual DbSet<DatabaseUpdate> DatabaseUpdates { get; set; }

        public virtual DbSet<Company> Companies { get; set; }

        public virtual DbSet<CompanyApplication> CompanyApplications { get; set; }

        public virtual DbSet<CompanyDatabas> CompanyDatabases { get; set; }

        public virtual DbSet<Installation> Installations { get; set; }

        public virtual DbSet<InstallationComponentConfigurationFile> InstallationComponentConfigurationFiles { get; set; }

        public virtual DbSet<InstallationComponentItem> InstallationComponentItems { get; set; }

        public virtual DbSet<InstallationComponentPlatformApplication> InstallationComponentPlatformApplications { get; set; }

        public virtual DbSet<InstallationComponent> InstallationComponents { get; set; }

        public virtual DbSet<InstallationComponentSetting> InstallationComponentSettings { get; set; }

        public virtual DbSet<Application> Applications { get; set; }

        public virtual DbSet<ScheduledInstallation> ScheduledInstallations { get; set; }

        public virtual DbSet<Instance> Instances { get; set; }

        public virtual DbSet<LicenseHistory> LicenseHistories { get; set; }

        public virtual DbSet<Synchronization> Synchronizations { get; set; }

        public virtual DbSet<EnvironmentInstance> EnvironmentInstances { get; set; }

        public virtual DbSet<Environment> Environments { get; set; }

        public virtual DbSet<Version> Versions { get; set; }

        public virtual DbSet<Stage> Stages { get; set; }

        /// <summary>
        /// Runs the TidyUp function import through the underlying ObjectContext and returns the int
        /// that ExecuteFunction reports, which is the number of rows affected.
        /// </summary>
        public virtual int TidyUp()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("TidyUp");
        }

        public virtual int CleanCompanyDatabaseApplications(System.Nullable<System.Guid> companyDatabaseId)
        {
            // With no value, the parameter is still typed as Guid, so the function receives a
            // typed database null rather than failing to infer the parameter type.
            var companyDatabaseIdParameter = companyDatabaseId.HasValue ?
                new ObjectParameter("companyDatabaseId", companyDatabaseId) :

                new ObjectParameter("companyDatabaseId", typeof(System.Guid));


            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("CleanCompanyDatabaseApplications", companyDatabaseIdParameter);
        }
    }
}
