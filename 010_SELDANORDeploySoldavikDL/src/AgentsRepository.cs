/*
 * Reads and writes agents, their components and the servers that are linked to environments. Most
 * queries return entities from the shared DataContext, but GetAgentByIP projects into the platform
 * Agent type. AddEditServerAndAgent registers a host: it upserts a Server and an Agent, matching
 * each first by IP and then by name, and then makes sure the server is linked to the given
 * environment.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using SELDANOR.Platform.Entities.Hardware;
using SELDANOR.Platform.Entities.Infrastructure;

namespace SELDANOR.Deploy.Soldavik.DL
{
    public class AgentsRepository : BasicRepository
    {
        public AgentsRepository(string connectionString)
            : base(connectionString)
        {

        }

        /// <summary>
        /// Only agents with IsActive set are returned; each flag adds eager loading so that the
        /// navigation collections arrive filled.
        /// </summary>
        public List<Agent> GetAgents(bool includeComponents = false, bool includeAgentInstallations = false)
        {
            var agents = DataContext.Agents.Where(el => el.IsActive);
            if (includeComponents)
            {
                // The second path also loads each component's Component, so callers can read the
                // component names without another query.
                agents = agents.Include("AgentComponents").Include("AgentComponents.Component");
            }
            if (includeAgentInstallations)
            {
                agents = agents.Include("AgentInstallationComponents");
            }
            return agents.ToList();
        }

        /// <summary>
        /// Returns the servers joined to the environment through ServerEnvironments; an environment
        /// with no links gives an empty list.
        /// </summary>
        public List<Server> GetServers(Guid environmentId)
        {
            return
                DataContext.ServerEnvironments.Where(el => el.EnvironmentId == environmentId)
                    .Select(el => el.Server)
                    .ToList();
        }

        /// <summary>
        /// Returns null for a blank IP without querying. Unlike GetAgents it does not filter on
        /// IsActive, so an inactive agent with a matching IP is still returned.
        /// </summary>
        public SELDANOR.Platform.Entities.Infrastructure.Agent GetAgentByIP(string ip)
        {
            if (string.IsNullOrWhiteSpace(ip))
            {
                return null;
            }
            // The projection copies only IP and Id, with Id mapped to IdentificationCode; the IP
            // filter runs after the projection.
            var agent = DataContext.Agents.Select(el => new SELDANOR.Platform.Entities.Infrastructure.Agent
                                                            {
                                                                IP = el.IP,
                                                                IdentificationCode = el.Id
                                                            })
                .FirstOrDefault(el => el.IP == ip);
            return agent;
        }

        /// <summary>
        /// Returns null when no agent has this Id; inactive agents are returned too.
        /// </summary>
        public Agent GetAgent(Guid agentId, bool includeComponents = false)
        {
            var agents = DataContext.Agents;
            if (includeComponents)
            {
                return agents.Include("AgentComponents").Include("AgentComponents.Component").FirstOrDefault(el => el.Id == agentId);
            }
            return agents.FirstOrDefault(el => el.Id == agentId);
        }

        public List<Agent> GetAgentsByComponent(Guid componentId)
        {
            // An agent that runs the component in several AgentComponent rows would appear several
            // times, so Distinct removes the repeats before the list is sorted by name.
            return DataContext.AgentComponents.Where(el => el.ComponentId == componentId).Select(el => el.Agent).Distinct().OrderBy(el => el.Name).ToList();
        }

        public List<AgentComponent> GetAgentComponentsByAgent(Guid agentId)
        {
            return DataContext.AgentComponents.Where(ac => ac.AgentId == agentId).ToList();
        }

        public List<AgentComponent> GetAgentComponentByComponentId(Guid componentId)
        {
            return DataContext.AgentComponents.Where(el => el.ComponentId == componentId).ToList();
        }

        /// <summary>
        /// Returns the Id of the server that was created or updated. Two SaveChanges calls can
        /// occur, so the server and agent stay saved even if adding the environment link later
        /// fails.
        /// </summary>
        public int AddEditServerAndAgent(Guid environmentId, string name, string ip, string calraliaVersion, SELDANOR.Platform.Entities.Hardware.OperatingSystem operatingSystem)
        {
            // Matching by IP comes first; the name is only a fallback, so a host that changes its
            // IP but keeps its name updates the same row.
            var existingServer = DataContext.Servers.FirstOrDefault(el => el.IP == ip);
            if (existingServer == null)
            {
                existingServer = DataContext.Servers.FirstOrDefault(el => el.Name == name);
            }
            if (existingServer == null)
            {
                existingServer = new Server
                                     {
                                         Name = name,IP = ip,
                                         WindowsVersion = operatingSystem == null ? string.Empty : operatingSystem.Manufacturer + " " + operatingSystem.Name + " v" + operatingSystem.Version 
                                     };
                DataContext.Servers.Add(existingServer);
            }
            else
            {
                // On a match, Name and IP are overwritten, which keeps both lookup keys in line
                // with the latest report.
                existingServer.Name = name;
                existingServer.IP = ip;
                existingServer.WindowsVersion = operatingSystem == null ? string.Empty : operatingSystem.Manufacturer + " " + operatingSystem.Name + " v" + operatingSystem.Version;
            }
            // Agents are matched the same way as servers but on their own, so a server and an
            // agent can be found by different keys.
            var existingAgent = DataContext.Agents.FirstOrDefault(el => el.IP == ip);
            if (existingAgent == null)
            {
                existingAgent = DataContext.Agents.FirstOrDefault(el => el.Name == name);
            }
            if (existingAgent == null)
            {
                existingAgent = new Agent
                {
                    Id = Guid.NewGuid(),
                    Name = name,
                    IP = ip,
                    DateCreated = DateTime.Now,
                    CalraliaVersion = calraliaVersion,
                    IsActive = true
                };
                DataContext.Agents.Add(existingAgent);
            }
            else
            {
                // IsActive and DateCreated are left as they are on update; only a new agent gets
                // IsActive set to true.
                existingAgent.Name = name;
                existingAgent.IP = ip;
                existingAgent.CalraliaVersion = calraliaVersion;
            }
            // The server and agent are saved before the environment link is checked and added.
            DataContext.SaveChanges();
            // The Any check stops a duplicate link when the same host registers again for the same
            // environment.
            var serverEnvironment = DataContext.ServerEnvironments.Any(el => el.EnvironmentId == environmentId && el.ServerId == existingServer.Id);
            if (!serverEnvironment)
            {
                DataContext.ServerEnvironments.Add(new ServerEnvironment
                                                       {
                                                           EnvironmentId = environmentId,
                                                           ServerId = existingServer.Id,
                                                           DateAdded = DateTime.Now
                                                       });
                DataContext.SaveChanges();
            }
            return existingServer.Id;
        }
    }
}
