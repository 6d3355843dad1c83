/*
 * Manages the servers of the infrastructure: listing them, saving one after checking that its
 * updater service answers, and deleting one by its integer id. A private helper registers this
 * machine as a server and links it to a named release environment through EnvironmentsManager.
 */
using SELDANOR.Common;
using SELDANOR.Data;
using SELDANOR.Deploy.Web.DAL;
using SELDANOR.Deploy.Web.DomainModel;
using SELDANOR.Web;
using System;
using System.Collections.Generic;
using Server = SELDANOR.Deploy.Web.DomainModel.Server;
using ServerEnvironment = SELDANOR.Deploy.Web.DomainModel.ServerEnvironment;

namespace SELDANOR.Deploy.Web.BL
{
    public class InfrastructureManager : BaseManager
    {
        #region Constructor

        public InfrastructureManager(ConnectionData baseConnection) : base(baseConnection)
        {
        }
        #endregion

        #region Infrastructure

        public List<Server> GetInfrastructure(string releaseEnvironmentName = null)
        {
            var localIP = NetworkManager.GetLocalIP();
            var infrastructureRepository = new InfrastructureRepository(ConnectionString);
            var servers = infrastructureRepository.GetInfrastructure();
            if (servers.Count == 0)
            {
                AddMasterServerIfNoServerDefined(localIP, releaseEnvironmentName);
                servers = infrastructureRepository.GetInfrastructure();
            }

            return servers;
        }

        public int SaveServerInfrastructure(Server server)
        {
            var isServerAvailable = false;
            try
            {
                // The probe calls IsWorking on the updater service at the server's IP plus the
                // relative path from Configurator. Any exception leaves the flag false.
                isServerAvailable = new ServiceConsumer("http://" + server.IP + "/" + Configurator.Calralia.UpdaterService).GetResponse<bool>(null, null, "IsWorking");
            }
            catch (Exception ex) { }

            // So a server that cannot be reached, or that answers false, is never saved.
            if (isServerAvailable == false)
            {
                throw new HandledException("Selected server is unreachable. Use a valid IP or verify that Calralia is installed and running.");
            }

            // Only Id, IP and Name are copied from the domain server to the data-layer Server.
            var dbServer = new Web.DAL.Server
            {
                Id = server.Id,
                IP = server.IP,
                Name = server.Name
            };

            var repository = new InfrastructureRepository(ConnectionString);
            repository.IsServerInUse(dbServer);
            var serverId = repository.SaveInfrastructureServer(dbServer);

            return serverId;
        }

        public void DeleteServerInfrastructure(int serverId)
        {
            var repository = new InfrastructureRepository(ConnectionString);

            repository.DeleteInfrastructureServer(serverId);
        }

        /// <summary>
        /// Order matters here: the server is saved first, so that its new id can go into the
        /// server-environment link.
        /// </summary>
        private void AddMasterServerIfNoServerDefined(string localIP, string releaseEnvironmentName)
        {
            var environmentsManager = new EnvironmentsManager(BaseConnection);
            var newServer = new Server()
            {
                IP = localIP,
                Name = System.Environment.MachineName
            };

            // This goes through the same reachability check, so the local updater service must
            // answer before the machine is added.
            newServer.Id = SaveServerInfrastructure(newServer);

            // The environment is looked up by name, so releaseEnvironmentName must match an
            // existing environment for the link to carry a real environment id.
            var releaseEnvironment = environmentsManager.GetEnvironmentByName(releaseEnvironmentName);
            var serverEnvironment = new ServerEnvironment
            {
                Environment = releaseEnvironment,
                Server = newServer,
                DateAdded = DateTime.Now
            };

            environmentsManager.SaveServerEnvironment(serverEnvironment);
        }
        #endregion
    }
}
