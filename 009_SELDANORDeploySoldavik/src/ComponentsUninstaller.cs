/*
 * Uninstalls every component of one type from all agents found in the admin database. The agent
 * list comes from the connection string named in the config file. Each uninstall request instead
 * carries connection data generated from the "AdminEntities" EF connection string. For each agent,
 * every component whose stored type matches the requested enum value gets an UninstallComponent
 * call on that agent's deploy slave service. The calls run one after another.
 */
using SELDANOR.Common;
using SELDANOR.Data;
using SELDANOR.Deploy.Soldavik.DeploySlaveServiceReference;
using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.Logger;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Platform.Entities.Deployment.Requests;
using SELDANOR.Web;
using System;

namespace SELDANOR.Deploy.Soldavik
{
    public class ComponentsUninstaller
    {
        #region Public methods
        public void UninstallComponents(SELDANOR.Platform.Entities.Deployment.ComponentTypes componentTypeToUninstall)
        {
            Log.Info("Gettings agents with components...");

            var allAgents = new AgentsRepository(Configuration.GetConnectionString())
                .GetAgents(true, false);

            Log.Info("Found {0} agents.", allAgents.Count);

            // With no agents, the method returns before the admin connection string is generated.
            if (allAgents.Count == 0)
            {
                return;
            }

            var adminConnectionString = ConnectionStringsHelper.GenerateFromEFConnectionString("AdminEntities");

            foreach (var agent in allAgents)
            {
                // Agents with a null or empty component collection are skipped.
                if (agent.AgentComponents != null && agent.AgentComponents.Count > 0)
                {
                    foreach (var component in agent.AgentComponents)
                    {
                        // The component type is stored as a short, so the enum is cast to compare.
                        // Several matching components on one agent each get their own call.
                        if (component.Component.Type == (short)componentTypeToUninstall)
                        {
                            // A new client is built for every matching component, pointed at that
                            // agent's IP.
                            UsingServiceClient.Do(AgentCommunicator.BuildAgentServiceConsumer(agent.IP),
                                delegate(DeploySlaveServiceClient client)
                                {
                                    client.UninstallComponent(new UninstallRequest
                                    {
                                        AgentId = agent.Id,
                                        ComponentId = component.ComponentId,
                                        ConnectionData = new ConnectionData(adminConnectionString)
                                    });
                                });
                        }
                    }
                }
            }
        }
        #endregion
    }
}
