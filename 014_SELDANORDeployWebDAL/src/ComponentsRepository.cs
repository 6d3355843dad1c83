/*
 * Reads and updates components and their assignments to agents through the DataContext inherited
 * from BasicRepository, projecting entity rows into DomainModel objects. A component is tied to a
 * machine by an AgentComponent row, and agents are matched to Server rows by IP address rather
 * than by a key. Query methods build LINQ to Entities expressions that run against the database
 * only when ToList is called. Mutating methods load a row, change or add it, and call SaveChanges
 * at once, so each call commits by itself; the remove and status methods return without error when
 * the row is missing.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using SELDANOR.Deploy.Web.DomainModel;
using SELDANOR.Platform.Entities.Deployment;
using Component = SELDANOR.Deploy.Web.DomainModel.Component;
using Server = SELDANOR.Deploy.Web.DomainModel.Server;
using ComponentTypes = SELDANOR.Deploy.Web.DomainModel.ComponentTypes;
using SELDANOR.Common;

namespace SELDANOR.Deploy.Web.DAL
{
    public class ComponentsRepository : BasicRepository
    {
        #region Public Methods and Operators

        /// <summary>
        /// Passes the connection string to BasicRepository, which supplies the DataContext every
        /// method here uses.
        /// </summary>
        public ComponentsRepository(String connectionString) : base(connectionString)
        {
        }

        public List<DomainModel.Component> GetApplicationComponents(Guid applicationId, String ip)
        {
            // Resolves the application to one installed-application id; only components linked to
            // that installation are returned.
            Guid installedApplicationId = DataContext.InstalledApplications.Where(el => el.ApplicationId == applicationId).Select(el => el.Id).FirstOrDefault();
            // Each AgentComponent of a component becomes a Server entry. Its Id and Name come from
            // the Server whose IP equals the agent's IP, falling back to 0 and null when no such
            // server exists. Version, agent id, assignment id and active flag come from the
            // AgentComponent itself.
            var components =
                DataContext.Components.Include(t => t.AgentComponents)
                    .Where(
                        el =>
                            el.InstalledApplicationComponents.Any(
                                item => item.InstalledApplicationId == installedApplicationId))
                    .Select(
                        el =>
                            new DomainModel.Component
                            {
                                Id = el.Id,
                                Name = el.Name,
                                Servers =
                                    el.AgentComponents.Where(item => item.ComponentId == el.Id)
                                        .Select(
                                            item =>
                                                new DomainModel.Server
                                                {
                                                    Id = DataContext.Servers.FirstOrDefault(element => element.IP == item.Agent.IP).IP != null ? DataContext.Servers.FirstOrDefault(element => element.IP == item.Agent.IP).Id : 0, Name = DataContext.Servers.FirstOrDefault(element => element.IP == item.Agent.IP).IP != null ? DataContext.Servers.FirstOrDefault(element => element.IP == item.Agent.IP).Name : null, ComponentVersion = item.Version, AgentId = item.Agent.Id, AgentComponentId = item.Id, IsAgentActive = item.IsActive
                                                })
                                        .ToList(),
                                IsActive = el.IsActive,
                                Type = (ComponentTypes)el.Type
                            });

            // Ordering by Name and calling ToList execute the whole projection as a single
            // database query.
            return components.OrderBy(el => el.Name).ToList();
        }

        /// <summary>
        /// Only active components with no agent assignment at all are returned, and only Name is
        /// filled in.
        /// </summary>
        public List<DomainModel.Component> GetComponentsWithoutServer()
        {
            List<DomainModel.Component> components =
                DataContext.Components.Include(t => t.AgentComponents)
                    .Where(el => el.IsActive && el.AgentComponents.Count == 0)
                    .Select(el => new DomainModel.Component { Name = el.Name })
                    .ToList();

            return components;
        }

        /// <summary>
        /// Deletes one component-to-agent assignment by its own id; an unknown id leaves the
        /// database untouched.
        /// </summary>
        public void RemoveComponentServer(Guid agentComponentId)
        {
            var element = DataContext.AgentComponents.FirstOrDefault(el => el.Id == agentComponentId);
            if (element == null)
            {
                return;
            }

            DataContext.AgentComponents.Remove(element);
            DataContext.SaveChanges();
        }

        /// <summary>
        /// Returns servers in the environment whose agent does not yet host the component, ordered
        /// by agent name.
        /// </summary>
        public List<DomainModel.Server> GetServersWithoutSpecifiedComponent(Guid componentId, Guid environmentId)
        {
            List<Agent> allAgents = DataContext.Agents.ToList();
            List<Agent> enabledAgents =
                DataContext.Agents.Include(t => t.AgentComponents)
                    .Where(agent => agent.AgentComponents.Any(el => el.ComponentId == componentId))
                    .ToList();

            // Except drops every agent that already has an AgentComponent row for componentId;
            // both lists come from the same context.
            List<Agent> agents =
                allAgents.Except(enabledAgents).OrderBy(el => el.Name).ToList();

            var servers = DataContext.ServerEnvironments.Where(el => el.EnvironmentId == environmentId).ToList();
            List<SELDANOR.Deploy.Web.DomainModel.Server> serversWithAgents = null;

            if (agents != null && servers != null)
            {
                serversWithAgents = new List<DomainModel.Server>();
                foreach (Agent agent in agents)
                {
                    if (servers.Any(el => el.Server.IP == agent.IP))
                    {
                        var server = servers.FirstOrDefault(item => item.Server.IP == agent.IP).Server;
                        serversWithAgents.Add(
                            new DomainModel.Server { Name = server.Name,
                                         IP = agent.IP,
                                         AgentId = agent.Id,
                                         Id = server.Id });
                    }
                }
            }

            return serversWithAgents;
        }

        /// <summary>
        /// Idempotent for an agent and component pair: an existing assignment's id is returned
        /// unchanged, so a second call returns the same id without writing.
        /// </summary>
        public Guid SaveComponentServer(Guid agentId, Guid componentId)
        {
            AgentComponent agentComponent =
                DataContext.AgentComponents.FirstOrDefault(el => el.AgentId == agentId && el.ComponentId == componentId);

            if (agentComponent != null)
            {
                return agentComponent.Id;
            }

            var agent = DataContext.Agents.FirstOrDefault(el => el.Id == agentId);
            var component = DataContext.Components.FirstOrDefault(el => el.Id == componentId);

            // componentId must name an existing component, because its DeployRelativePath is read
            // here; new assignments start active.
            agentComponent = new AgentComponent
                             {
                                 Id = Guid.NewGuid(),
                                 Agent = agent,
                                 Component = component,
                                 DeployRelativePath = component.DeployRelativePath,
                                 IsActive = true
                             };

            DataContext.AgentComponents.Add(agentComponent);
            DataContext.SaveChanges();

            return agentComponent.Id;
        }

        /// <summary>
        /// Yields one entry per active database-type AgentComponent, so a component on two agents
        /// appears twice, each with that agent's Version. The component's own IsActive is copied,
        /// not filtered on.
        /// </summary>
        public List<DomainModel.Component> GetActiveDatabaseComponents()
        {
            var components =
                DataContext.AgentComponents.Include(t => t.Component).Where(el => el.Component.Type == (int)ComponentTypes.Database && el.IsActive)
                    .Select(
                        el =>
                            new DomainModel.Component
                            {
                                Id = el.Component.Id,
                                DeployName = el.Component.DeployName,
                                DeployRelativePath = el.Component.DeployRelativePath,
                                IsActive = el.Component.IsActive,
                                Type = (ComponentTypes)el.Component.Type,
                                Name = el.Component.Name,
                                Version = el.Version
                            });

            return components.ToList();
        }

        /// <summary>
        /// Keeps active components that have at least one active assignment and belong to an
        /// installation of the application.
        /// </summary>
        public List<DomainModel.Component> GetComponents(Guid applicationId)
        {
            var components =
                DataContext.Components.Include(t => t.InstalledApplicationComponents).Include(t => t.AgentComponents).Where(
                    el =>
                        el.IsActive &&
                        el.AgentComponents.Any() &&
                        el.AgentComponents.Any(ac => ac.IsActive) &&
                        el.InstalledApplicationComponents.Any(iac => iac.InstalledApplication.ApplicationId == applicationId))
                    .Select(
                        el =>
                            new DomainModel.Component
                            {
                                Name = el.Name,
                                Type = (ComponentTypes)el.Type,
                                Version = el.AgentComponents.Any(ac => ac.Version == null) ? null : el.AgentComponents.FirstOrDefault().Version
                            });

            return components.ToList();
        }

        /// <summary>
        /// Sets the component's own active flag; an unknown id is ignored. Assignment flags are
        /// left as they are.
        /// </summary>
        public void ChangeComponentStatus(Guid componentId, bool isActive)
        {
            var component = DataContext.Components.FirstOrDefault(el => el.Id == componentId);
            if (component == null)
            {
                return;
            }

            component.IsActive = isActive;
            DataContext.SaveChanges();
        }

        /// <summary>
        /// Changes only the first assignment found for the component and agent pair; an unknown
        /// pair is ignored.
        /// </summary>
        public void ChangeAgentComponentStatus(Guid componentId, Guid agentId, bool isActive)
        {
            AgentComponent agentComponent = DataContext.AgentComponents.FirstOrDefault(el => el.ComponentId == componentId && el.AgentId == agentId);
            if (agentComponent == null)
            {
                return;
            }

            agentComponent.IsActive = isActive;
            DataContext.SaveChanges();
        }

        /// <summary>
        /// Takes the Platform enum rather than the DomainModel one and compares its integer value
        /// with the stored Type. Only ids of active components are returned.
        /// </summary>
        public List<Guid> GetComponentsOfType(SELDANOR.Platform.Entities.Deployment.ComponentTypes type)
        {
            var components = DataContext.Components.Where(el => el.Type == (int)type && el.IsActive).Select(el => el.Id);
            return components.ToList();
        }

        public List<DomainModel.Component> GetInstallationComponents(Guid installationId, Int32 serverId)
        {
            // The server id is turned into an IP, and the IP into an agent id, because
            // installation results are stored per agent.
            var agent = DataContext.Agents.Where(el => el.IP == DataContext.Servers.FirstOrDefault(s => s.Id == serverId).IP).Select(el => el.Id).FirstOrDefault();

            // Status is 2 when EndDate is null, otherwise 1 for Success and 0 for failure.
            // Example: a row with an EndDate and Success false gives 0.
            var data = DataContext.AgentInstallationComponents.Where(el =>
				el.AgentId == agent &&
				el.InstallationComponent.InstallationId == installationId)
                .Select(el =>
                    new DomainModel.Component
                    {
                        Id = el.InstallationComponent.ComponentId,
                        Name = el.InstallationComponent.Component.Name,
                        Status = el.EndDate == null ? 2 : (el.Success ? 1 : 0)
                    });

            return data.ToList();
        }

        #endregion
    }
}
