/*
 * Holds one ProjectsEntities context per repository, built from a supplied connection string or,
 * if none is given, created on first DataContext use with the default named connection.
 */
namespace SELDANOR.Tasks.Tester.DAL
{
    using SELDANOR.Data;

    public class BasicRepository : RepositoryBase<ProjectsEntities>
    {
        private ProjectsEntities dataContext;

        public ProjectsEntities DataContext {
            get { return dataContext ?? (dataContext = new ProjectsEntities()); }
        }

        public string ConnectionString { get; private set; }

        public BasicRepository(string connectionString = null)
        {
            // With null or empty input, ConnectionString stays null.
            if (!string.IsNullOrEmpty(connectionString))
            {
                this.ConnectionString = connectionString;
                this.dataContext      = new ProjectsEntities(connectionString);
            }
        }
    }
}
