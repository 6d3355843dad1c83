/*
 * Sends a setting check to every deploy agent that would use the setting and collects one message
 * per agent. Agents are loaded from the database for the request's connection, then filtered by
 * setting type. Path settings go to service-component or web-component agents, according to
 * Constants.DirectorySettingTypes. Network settings go to service-component agents, and other
 * types reach all agents. Agents are called one after another, so total time grows with the agent
 * count.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using SELDANOR.Deploy.Soldavik.DeploySlaveServiceReference;
using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.WindowsServices;
using SELDANOR.Licensing;
using SELDANOR.Web;
using SELDANOR.Logger;
using SELDANOR.Platform.Entities.Licensing;
using SELDANOR.Platform.Entities.Deployment.Requests;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Platform.Entities.SettingsVerification;

namespace SELDANOR.Deploy.Soldavik
{
    public class SettingVerificationManager
    {
        public List<VerificationMessage> CheckSetting(VerifySettingsRequest setting)
        {
            List<VerificationMessage> verificationMessage = new List<VerificationMessage>();
            VerificationMessage message = null;

            // With no matching agents the method returns an empty list.
            var agents = new AgentsRepository(Configuration.GetConnectionString(setting.ConnectionData)).GetAgents();

            if (setting.Type == ProfileSettingType.Path)
            {
                // An unmapped path setting name yields a single error message and no agent is
                // contacted.
                if (!Constants.DirectorySettingTypes.ContainsKey(setting.Name))
                {
                    message = new VerificationMessage { Message = "Cannot check path setting", Type = LogEntryTypes.Error };
                    verificationMessage.Add(message);
                    return verificationMessage;
                }

                // A mapped path type other than Service or Web leaves the agent list unfiltered.
                if (Constants.DirectorySettingTypes[setting.Name] == Constants.PathType.Service)
                {
                    // Keeps agents that have at least one component id listed in
                    // Constants.ServiceComponents.
                    agents = agents.Where(e => e.AgentComponents.Select(ec => ec.ComponentId).Where(ec => Constants.ServiceComponents.Contains(ec)).Count() > 0).ToList();
                }
                else if (Constants.DirectorySettingTypes[setting.Name] == Constants.PathType.Web)
                {
                    agents = agents.Where(e => e.AgentComponents.Select(ec => ec.ComponentId).Where(ec => Constants.WebComponents.Contains(ec)).Count() > 0).ToList();
                }
            }
            else if (setting.Type == ProfileSettingType.Netwrok)
            {
                agents = agents.Where(e => e.AgentComponents.Select(ec => ec.ComponentId).Where(ec => Constants.ServiceComponents.Contains(ec)).Count() > 0).ToList();
            }

            foreach (var agent in agents)
            {
                // The request is rebuilt for each agent with that agent's own Id; the lambda
                // writes the shared message variable, which is then added after the call.
                UsingServiceClient.Do<DeploySlaveServiceClient>(AgentCommunicator.BuildAgentServiceConsumer(agent.IP), (client) => {
                    message = client.CheckSetting(new VerifySettingsRequest
                                                             {
                                                                 AgentId = agent.Id,
                                                                 ConnectionData = setting.ConnectionData,
                                                                 Value = setting.Value,
                                                                 Type = setting.Type
                                                             });
                });

                verificationMessage.Add(message);
            }
            return verificationMessage;
        }
    }
}
