/*
 * Business operations on environments and on the servers that belong to them. Each one goes
 * through a new environments repository on the base connection string. The shared cache of
 * environment admin-database connections is kept in step: listing adds missing entries, saving
 * clears the whole cache, and deleting drops only the deleted entry. Links between servers and
 * environments carry the server's integer id and the environment's Guid.
 */
using SELDANOR.Data;
using SELDANOR.Deploy.Web.BL.Caching;
using SELDANOR.Deploy.Web.DAL;
using SELDANOR.Deploy.Web.DomainModel;
using System;
using System.Collections.Generic;
using DALServerEnvironment = SELDANOR.Deploy.Web.DAL.ServerEnvironment;
using Environment = SELDANOR.Deploy.Web.DomainModel.Environment;
using Server = SELDANOR.Deploy.Web.DomainModel.Server;
using ServerEnvironment = SELDANOR.Deploy.Web.DomainModel.ServerEnvironment;

namespace SELDANOR.Deploy.Web.BL
{
    public class EnvironmentsManager : BaseManager
    {
        #region Constructor

        public EnvironmentsManager(ConnectionData baseConnection) : base(baseConnection)
        {
        }
        #endregion

        #region Environments

        public List<Environment> GetEnvironments()
        {
            var environmentsRepository = new EnvironmentsRepository(ConnectionString);
            var environments = environmentsRepository.GetEnvironments();

            lock (EnvironmentConnectionsManager.SyncRoot)
            {
                foreach (var env in environments)
                {
                    // Entries already present are not updated.
                    if (!CacheAccessor.Instance.EnvironmentsConnections.ContainsKey(env.Id) && env.AdminDatabase != null)
                    {
                        CacheAccessor.Instance.EnvironmentsConnections.Add(env.Id, env.AdminDatabase);
                    }
                }
            }

            return environments;
        }

        public Environment GetEnvironment(Guid envinronmentId)
        {
            var environmentsRepository = new EnvironmentsRepository(ConnectionString);
            var environment = environmentsRepository.GetEnvironment(envinronmentId);

            return environment;
        }

        public Guid SaveEnvironment(Environment environment)
        {
            var environmentsRepository = new EnvironmentsRepository(ConnectionString);
            // The id returned by the repository overwrites environment.Id before the databases are
            // saved, so SaveEnvironmentDatabases receives that id.
            environment.Id = environmentsRepository.SaveEnvironment(environment);

            // Clearing the whole cache makes the next lookup reload every connection, including
            // this environment's changed admin database.
            lock (EnvironmentConnectionsManager.SyncRoot)
                CacheAccessor.Instance.EnvironmentsConnections.Clear();
            environmentsRepository.SaveEnvironmentDatabases(environment);

            return environment.Id;
        }

        public void DeleteEnvironment(Guid environmentId)
        {
            var environmentsRepository = new EnvironmentsRepository(this.ConnectionString);

            environmentsRepository.DeleteEnvironment(environmentId);

            // These checks let the method run when the cache was never filled or holds no entry
            // for the environment.
            lock (EnvironmentConnectionsManager.SyncRoot)
            {
                if (CacheAccessor.Instance.EnvironmentsConnections != null && CacheAccessor.Instance.EnvironmentsConnections.ContainsKey(environmentId))
                {
                    CacheAccessor.Instance.EnvironmentsConnections.Remove(environmentId);
                }
            }
        }

        public int SaveServerEnvironment(ServerEnvironment serverEnvironment)
        {
            // Only the two ids and the current local time are mapped. A null Environment or Server
            // throws before the repository is reached.
            var dbServerEnvironment = new DALServerEnvironment()
            {
                EnvironmentId = serverEnvironment.Environment.Id,
                DateAdded = DateTime.Now,
                ServerId = serverEnvironment.Server.Id
            };

            var environmentRepository = new EnvironmentsRepository(this.ConnectionString);
            var serverEnvironmentId = environmentRepository.SaveServerEnvironment(dbServerEnvironment);
            return serverEnvironmentId;
        }

        public List<Server> GetEnvironmentServers(Environment environment)
        {
            var environmentRepository = new EnvironmentsRepository(this.ConnectionString);
            var servers = environmentRepository.GetEnvironmentServers(environment);

            return servers;
        }

        public void RemoveEnvironmentServer(int serverId, Guid environmentId)
        {
            var environmentRepository = new EnvironmentsRepository(this.ConnectionString);

            environmentRepository.RemoveEnvironmentServer(serverId, environmentId);
        }

        public Environment GetEnvironmentByName(string environmentName)
        {
            var repository = new EnvironmentsRepository(this.ConnectionString);
            var environment = repository.GetEnvironmentByName(environmentName);

            return environment;
        }
        #endregion
    }
}
