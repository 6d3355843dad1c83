/*
 * Passes each call on to a new ServersRepository opened on the inherited ConnectionString. Agents
 * are registered by name and IP. SetAgentVersion is keyed by IP, and UpdateManager calls it to
 * record the version an up-to-date agent reports.
 */
using SELDANOR.Data;
using SELDANOR.Deploy.Web.DAL;
using SELDANOR.Deploy.Web.DomainModel;
using System;
using System.Collections.Generic;
using Server = SELDANOR.Deploy.Web.DomainModel.Server;

namespace SELDANOR.Deploy.Web.BL
{
    public class ServersManager : BaseManager
    {
        public ServersManager(ConnectionData baseConnection) : base(baseConnection) { }

        public List<Server> GetServers(Guid environmentId)
        {
            return new ServersRepository(ConnectionString).GetServers(environmentId);
        }

        public void RegisterAgent(string name, string ip)
        {
            new ServersRepository(ConnectionString).RegisterAgent(name, ip);
        }

        public void SetAgentVersion(string ip, string version)
        {
            new ServersRepository(ConnectionString).SetAgentVersion(ip, version);
        }

        public List<Server> GetEnvironmentServers(Guid environmentId)
        {
            return new ServersRepository(ConnectionString).GetEnvironmentServers(environmentId);
        }
    }
}
