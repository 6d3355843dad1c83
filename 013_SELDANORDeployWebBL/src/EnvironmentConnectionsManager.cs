/*
 * Looks up an environment's admin-database connection data in a shared cache. When the cache is
 * missing or lacks the requested id, it reloads every environment from the repository first.
 */
using SELDANOR.Data;
using SELDANOR.Deploy.Web.BL.Caching;
using SELDANOR.Deploy.Web.DAL;
using System;

namespace SELDANOR.Deploy.Web.BL
{
    public class EnvironmentConnectionsManager : BaseManager
    {
        // Also taken by EnvironmentsManager, which fills and clears the same cached dictionary.
        internal static readonly object SyncRoot = new object();

        public EnvironmentConnectionsManager(ConnectionData baseConnection) : base(baseConnection)
        {
        }

        /// <summary>
        /// For all the available environments makes sure that the environments connections are initiated and returns the connection of the searched environment
        /// </summary>
        /// <param name="environmentId">The searched environment identifier</param>
        /// <returns>The environment connection data</returns>
        public ConnectionData GetEnvironmentConnection(Guid environmentId)
        {
            lock (SyncRoot)
            {
                if (CacheAccessor.Instance.EnvironmentsConnections == null || !CacheAccessor.Instance.EnvironmentsConnections.ContainsKey(environmentId))
                {
                    if(CacheAccessor.Instance.EnvironmentsConnections == null)
                    {
                        // The dictionary is created on demand, so the cache can start out empty.
                        CacheAccessor.Instance.EnvironmentsConnections = new System.Collections.Generic.Dictionary<Guid, ConnectionData>();
                    }

                    var environments = new EnvironmentsRepository(ConnectionString).GetEnvironments();
                    foreach (var env in environments)
                    {
                        // Environments already in the cache keep their entry, and those with no
                        // AdminDatabase are skipped, so an id can stay absent even after a reload.
                        if (!CacheAccessor.Instance.EnvironmentsConnections.ContainsKey(env.Id) && env.AdminDatabase != null)
                        {
                            CacheAccessor.Instance.EnvironmentsConnections.Add(env.Id, env.AdminDatabase);
                        }
                    }
                }

                // Null covers ids the repository does not know and environments without an admin
                // database. Each such request triggers a fresh reload.
                if (!CacheAccessor.Instance.EnvironmentsConnections.ContainsKey(environmentId))
                {
                    return null;
                }
                return CacheAccessor.Instance.EnvironmentsConnections[environmentId];
            }
        }
    }
}
