/*
 * Passes SQL instance connection data to SQLInstancesRepository.AddOrUpdateInstance on the
 * inherited ConnectionString and returns its int result unchanged.
 */
using SELDANOR.Data;
using SELDANOR.Deploy.Web.DAL;
using SELDANOR.Deploy.Web.DomainModel;

namespace SELDANOR.Deploy.Web.BL
{
    public class SQLInstancesManager : BaseManager
    {
        public SQLInstancesManager(ConnectionData baseConnection) : base(baseConnection) { }

        public int SaveSQLInstace(ConnectionData connectionData)
        {
            return new SQLInstancesRepository(ConnectionString).AddOrUpdateInstance(connectionData);
        }
    }
}
