/*
 * Defines the database-first Entity Framework context for the deployment admin database. It
 * exposes one DbSet per mapped table, and each repository reaches it through
 * BasicRepository.DataContext. SaveChanges is overridden so that entity validation failures come
 * back as a single exception whose message lists every failing property.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Text;
using SELDANOR.Common.Extensions;

namespace SELDANOR.Deploy.Soldavik.DL
{
    public partial class AdminEntities : DbContext
    {
        /// <summary>
        /// Takes the connection string named AdminEntities from the application configuration;
        /// BasicRepository uses this constructor when it has no connection string of its own.
        /// </summary>
        public AdminEntities()
            : base("name=AdminEntities")
        {
        }

        /// <summary>
        /// The argument goes to DbContext unchanged, so it can be a full connection string or a
        /// "name=..." reference.
        /// </summary>
        public AdminEntities(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// The model comes from an existing mapping and is not built in code, so Entity Framework
        /// reaches this override only when that mapping is missing, and it then stops with this
        /// exception instead of building a model by convention.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }

        /// <summary>
        /// Every set is virtual so that a test double can replace it; each one maps one table of
        /// the admin database.
        /// </summary>
        public virtual DbSet<Application> Applications { get; set; }
        public virtual DbSet<Company> Companies { get; set; }
        public virtual DbSet<CompanyApplication> CompanyApplications { get; set; }
        public virtual DbSet<CompanyDatabas> CompanyDatabases { get; set; }
        public virtual DbSet<Profile> Profiles { get; set; }
        public virtual DbSet<ProfileSetting> ProfileSettings { get; set; }
        public virtual DbSet<AgentComponent> AgentComponents { get; set; }
        public virtual DbSet<Agent> Agents { get; set; }
        public virtual DbSet<Component> Components { get; set; }
        public virtual DbSet<InstallationComponent> InstallationComponents { get; set; }
        public virtual DbSet<Installation> Installations { get; set; }
        public virtual DbSet<AgentInstallationComponent> AgentInstallationComponents { get; set; }
        public virtual DbSet<InstallationComponentConfigurationFile> InstallationComponentConfigurationFiles { get; set; }
        public virtual DbSet<InstallationComponentSetting> InstallationComponentSettings { get; set; }
        public virtual DbSet<InstallationComponentPlatformApplication> InstallationComponentPlatformApplications { get; set; }
        public virtual DbSet<InstallationLog> InstallationLogs { get; set; }
        public virtual DbSet<ComponentSetting> ComponentSettings { get; set; }
        public virtual DbSet<InstalledApplicationComponent> InstalledApplicationComponents { get; set; }
        public virtual DbSet<InstalledApplication> InstalledApplications { get; set; }
        public virtual DbSet<AgentInstallationComponentsLog> AgentInstallationComponentsLogs { get; set; }
        public virtual DbSet<DatabaseUpdate> DatabaseUpdates { get; set; }
        public virtual DbSet<ServerEnvironment> ServerEnvironments { get; set; }
        public virtual DbSet<Server> Servers { get; set; }
        public virtual DbSet<SQLInstance> SQLInstances { get; set; }
        public virtual DbSet<LicenseHistory> LicenseHistories { get; set; }
        public virtual DbSet<Instance> Instances { get; set; }
        public virtual DbSet<InstanceServer> InstanceServers { get; set; }
        public virtual DbSet<InstallationComponentItem> InstallationComponentItems { get; set; }
        public virtual DbSet<Domain> Domains { get; set; }
        public virtual DbSet<User> Users { get; set; }
        public virtual DbSet<CommandBatch> CommandBatches { get; set; }
        public virtual DbSet<CommandBatchesStep> CommandBatchesSteps { get; set; }
        public virtual DbSet<UserApplicationsAccess> UserApplicationsAccesses { get; set; }
        public virtual DbSet<UserEmail> UserEmails { get; set; }
        public virtual DbSet<ScheduledInstallation> ScheduledInstallations { get; set; }
        public virtual DbSet<Video> Videos { get; set; }
        public virtual DbSet<VideoLocalization> VideoLocalizations { get; set; }
        public virtual DbSet<EnvironmentInstance> EnvironmentInstances { get; set; }
        public virtual DbSet<Environment> Environments { get; set; }
        public virtual DbSet<Stage> Stages { get; set; }

        /// <summary>
        /// Only DbEntityValidationException is caught here; database update errors and all other
        /// exceptions pass through unchanged.
        /// </summary>
        public override int SaveChanges()
        {
            try
            {
                return base.SaveChanges();
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                var errorMessages = new StringBuilder();

                // An exception can hold several invalid entities, and each of them can hold
                // several property errors, so both levels are walked.
                foreach (var eve in ex.EntityValidationErrors)
                {
                    foreach (var ve in eve.ValidationErrors)
                    {
                        // Each failure becomes one line, for example "Name: The Name field is
                        // required.".
                        errorMessages.AppendLine(string.Format("{0}: {1}",
                            ve.PropertyName,
                            ve.ErrorMessage));
                    }
                }

                // The text from the GetAllMessages extension comes first, followed by the
                // per-property lines built above.
                var fullErrorMessage = ex.GetAllMessages() + errorMessages.ToString();

                // Combine the original exception message with the new one.
                throw new Exception(fullErrorMessage);
            }
        }

    }
}
