/*
 * Gives repositories one SolsaVoEntities context, created from the connection string passed at
 * construction and reused on every later access.
 */
namespace SELDANOR.Deploy.Soldavik.SolsaVo.DL
{
    using SELDANOR.Common.Extensions;
    using SELDANOR.Data;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Validation;
    using System.Linq.Expressions;

    public class BasicRepository : RepositoryBase<SolsaVoEntities>
    {
        private SolsaVoEntities dataContext;

        /// <summary>
        /// Hides the base DataContext. The first read creates the context and later reads return
        /// that same instance.
        /// </summary>
        public new SolsaVoEntities DataContext => dataContext ?? (dataContext = new SolsaVoEntities(ConnectionString));

        public string ConnectionString { get; private set; }

        public BasicRepository(string connectionString = null)
        {
            ConnectionString = connectionString;
        }
    }
}
