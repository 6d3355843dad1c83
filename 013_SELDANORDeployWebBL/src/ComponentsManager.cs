/*
 * Business operations on components and on how they are bound to agents and servers. Each one
 * delegates to a new components repository built on the base connection string. Beyond the
 * pass-through calls, it wraps an application's components in an ApplicationVersion, refuses
 * active database components that have no version, and sends a status change either to a component
 * or to one agent's copy of it.
 */
using SELDANOR.Data;
using SELDANOR.Deploy.Web.DAL;
using SELDANOR.Deploy.Web.DomainModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELDANOR.Deploy.Web.BL
{
    using SELDANOR.Common;
    using SELDANOR.Platform.Entities.Deployment;
    using Component = Web.DomainModel.Component;
    using ApplicationVersion = Web.DomainModel.ApplicationVersion;
    using Server = Web.DomainModel.Server;

    public class ComponentsManager : BaseManager
    {
        #region Constructor

        public ComponentsManager(ConnectionData connectionData) : base(connectionData)
        {
        }
        #endregion

        #region Components

        public ApplicationVersion GetApplicationComponents(Guid applicationId)
        {
            // The local IP of this machine goes to the repository together with the application
            // id.
            var localIP = NetworkManager.GetLocalIP();
            var components = new ComponentsRepository(ConnectionString).GetApplicationComponents(applicationId, localIP);

            // Only Components is set, so the other fields of the returned ApplicationVersion keep
            // their defaults.
            var applicationVersion = new ApplicationVersion()
            {
                Components = components
            };

            return applicationVersion;
        }

        public List<Component> GetComponentsWithoutServer()
        {
            var components = new ComponentsRepository(ConnectionString).GetComponentsWithoutServer();

            return components;
        }

        public void RemoveComponentServer(Guid agentComponentId)
        {
            var componentRepository = new ComponentsRepository(this.ConnectionString);

            componentRepository.RemoveComponentServer(agentComponentId);
        }

        public List<Server> GetServersWithoutSpecifiedComponent(Guid componentId, Guid environmentId)
        {
            var componentRepository = new ComponentsRepository(this.ConnectionString);
            var servers = componentRepository.GetServersWithoutSpecifiedComponent(componentId, environmentId);

            return servers;
        }

        public Guid SaveComponentServer(Guid agentId, Guid componentId)
        {
            var componentRepository = new ComponentsRepository(this.ConnectionString);

            var serverId = componentRepository.SaveComponentServer(agentId, componentId);

            return serverId;
        }

        /// <summary>
        /// Throws on the first active database component whose Version is null, naming that
        /// component. It returns without error when every component has a version or there are
        /// none.
        /// </summary>
        public void CheckIfDatabaseComponentsHaveNullVersion()
        {
            var databaseComponent =
                new ComponentsRepository(ConnectionString).GetActiveDatabaseComponents().FirstOrDefault(el => el.Version == null);

            if (databaseComponent != null)
            {
                throw new HandledException("Component {0} version is null. Manually input a version in Deploy.AgentComponents table.", databaseComponent.Name);
            }
        }

        /// <summary>
        /// A null agentId changes the component itself; with an agent id, only that agent's entry
        /// for the component changes. Example: (c, null, false) deactivates c, while (c, a, false)
        /// deactivates c only for agent a.
        /// </summary>
        public void UpdateComponentOrAgentComponentStatus(Guid componentId, Guid? agentId, bool isActive)
        {
            if (agentId == null)
            {
                new ComponentsRepository(ConnectionString).ChangeComponentStatus(componentId, isActive);
            }
            else
            {
                new ComponentsRepository(ConnectionString).ChangeAgentComponentStatus(componentId, agentId.Value, isActive);
            }
        }

        public List<Guid> GetComponentsOfType(ComponentTypes type)
        {
            var components = new ComponentsRepository(ConnectionString).GetComponentsOfType(type);

            return components;
        }

        /// <summary>
        /// serverId is an int while the other ids are Guids, like the server ids used by
        /// EnvironmentsManager and InfrastructureManager.
        /// </summary>
        public List<Component> GetInstallationComponents(Guid installationId, int serverId)
        {
            var components = new ComponentsRepository(ConnectionString).GetInstallationComponents(installationId, serverId);

            return components;
        }
        #endregion
    }
}
