/*
 * Reads servers as domain objects, registers agents and updates agent versions. GetServers and
 * GetEnvironmentServers are complements over the ServerEnvironment links of one environment: the
 * first returns servers not linked to it, the second those that are. Each write calls SaveChanges
 * at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DxEntities = SELDANOR.Deploy.Web.DomainModel;
namespace SELDANOR.Deploy.Web.DAL
{
    public class ServersRepository : BasicRepository
    {
        public ServersRepository(string connectionString)
            : base(connectionString)
        { }

        public List<DxEntities.Server> GetServers(Guid environmentId)
        {

            // Except compares entity references. This works because both lists come from the same
            // context, which hands back one tracked object per row. Example: servers 1, 2 and 3
            // with only 2 linked gives 1 and 3.
            var existing = DataContext.ServerEnvironments.Where(el => el.EnvironmentId == environmentId).Select(el => el.Server).ToList();
            var servers = DataContext.Servers.ToList().Except(existing).ToList();

            var result = servers.Select(el => new DxEntities.Server
            {
                Id = el.Id,
                Name = el.Name,
                IP = el.IP
            }).ToList();
            return result;
        }

        /// <summary>
        /// Adds a Server and an Agent with the same name and IP, saved together; repeated calls add
        /// duplicates.
        /// </summary>
        public void RegisterAgent(string name, string ip)
        {
            Server server = new Server { Name = name, IP = ip };
            Agent agent = new Agent { Id = Guid.NewGuid(), Name = name, IP = ip, DateCreated = System.DateTime.Now, IsActive = true };
            DataContext.Servers.Add(server);
            DataContext.Agents.Add(agent);
            DataContext.SaveChanges();
        }

        /// <summary>
        /// Every agent with this IP gets the version. If no agent matches, SaveChanges has nothing
        /// to write.
        /// </summary>
        public void SetAgentVersion(string ip, string version)
        {
            var agents = DataContext.Agents.Where(el => el.IP == ip);
            foreach (var agent in agents)
            {
                agent.CalraliaVersion = version;
            }
            DataContext.SaveChanges();
        }

        public List<DxEntities.Server> GetEnvironmentServers(Guid environmentId)
        {
            // The projection runs in the database; a server linked to the environment twice
            // appears twice.
            var servers = DataContext.ServerEnvironments.Where(el => el.EnvironmentId == environmentId).Select(el => el.Server).Select(el => new DxEntities.Server
            {
                Id = el.Id,
                Name = el.Name,
                IP = el.IP
            }).ToList();
            return servers;
        }
   }
}
