/*
 * Assembles the sync data for a client. The base database supplies the environments, and those
 * without SQL instances are dropped. Each remaining environment without applications is filled
 * from its own database with the HRPAdmin database version and the applications to sync for
 * clientId. Its servers are marked master when their IP equals the IPv4 address NetworkManager
 * returns for this machine. SaveSynchronization only forwards a status to the repository.
 */
using SELDANOR.Data;
using SELDANOR.Deploy.Web.DAL;
using SELDANOR.Deploy.Web.DomainModel;
using SELDANOR.Logger;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Common;
using SELDANOR.Common.Extensions;
using SELDANOR.Web;
using System;
using System.Linq;

namespace SELDANOR.Deploy.Web.BL
{
    public class SyncManager : BaseManager
    {
        public SyncManager(ConnectionData baseConnection) : base(baseConnection) { }

        public SyncData GetSyncData(Guid clientId)
        {
            var syncData = new SyncRepository(this.ConnectionString).GetSyncData();

            // delete the environments that have no instances
            syncData.Environments.RemoveAll(el => el.SQLInstances == null || !el.SQLInstances.Any());

            foreach (var environment in syncData.Environments)
            {
                try
                {
                    // An environment that already has EnvironmentApplications is returned as
                    // loaded. No version, applications or master flags are set for it.
                    if (environment.EnvironmentApplications != null) continue;
                    string environmentConnectionString = BaseManager.GenerateConnectionString(new EnvironmentConnectionsManager(BaseConnection).GetEnvironmentConnection(environment.Id));
                    // Null when the environment has no HRPAdmin company database.
                    environment.HRPAdminVersion = new CompanyDatabasesRepository(environmentConnectionString).GetHRPAdminCompanyDatabase()?.DatabaseVersion;
                    var repository = new SyncRepository(environmentConnectionString);
                    environment.EnvironmentApplications =
                    repository.GetApplicationsToSync(clientId);

                    //checking the master server
                    foreach (var server in environment.EnvironmentsServers)
                    {
                        string localIP = NetworkManager.GetLocalIP(true);
                        if (server.Server.IP == localIP) { server.Server.IsMaster = true; }
                        else { server.Server.IsMaster = false; }
                    }

                }
                catch (Exception ex)
                {
                    // A failure in one environment is logged and the loop moves on. That
                    // environment keeps whatever fields were set before the error.
                    Log.Warn("Cannot get sync data for environment " + environment.Name);
                    Log.Error(ex.GetAllMessages());
                }
            }

            return syncData;
        }

        public void SaveSynchronization(SynchronizationStatus synchronization)
        {
            new SyncRepository(this.ConnectionString).SaveSynchronization(synchronization);
        }
    }
}
