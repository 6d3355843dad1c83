/*
 * Base class for all repositories in this layer. It stores an optional connection string and
 * creates one AdminEntities context the first time DataContext is read, then returns that same
 * context on every later read.
 */
using SELDANOR.Data;

namespace SELDANOR.Deploy.Soldavik.DL
{
    public class BasicRepository : RepositoryBase<AdminEntities>
    {
        private AdminEntities _dataContext;

        public AdminEntities DataContext
        {
            get
            {
                // A null or whitespace connection string falls back to the configured
                // "AdminEntities" entry.
                return _dataContext ?? (_dataContext = string.IsNullOrWhiteSpace(ConnectionString)
                                                            ? new AdminEntities()
                                                            : new AdminEntities(ConnectionString));
            }
        }

        public string ConnectionString { get; private set; }

        public BasicRepository(string connectionString = null)
        {
            ConnectionString = connectionString;
        }

    }
}
