namespace SELDANOR.Tasks.Tester.DAL
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public partial class ProjectsEntities : DbContext
    {
        public ProjectsEntities()
            : base("name=ProjectsEntities")
        {
        }

        public ProjectsEntities(string connectionString)
            : base(connectionString)
        { }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<TestResult> TestResults { get; set; }
        public virtual DbSet<ApplicationBuildLog> ApplicationBuildLogs { get; set; }
        public virtual DbSet<ApplicationBuild> ApplicationBuilds { get; set; }
    }
}
