using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.Logger;
using SELDANOR.Platform.Entities.Hardware;
using SELDANOR.Web;
using System;
using System.Collections.Generic;

namespace SELDANOR.Deploy.Soldavik.APM.Service
{
    /// <summary>
    /// Gathers the hardware of the servers of an environment from the APM agent running on each of
    /// them; a server whose agent does not answer is logged and left out.
    /// </summary>
    public class MasterAgentService : IMasterAgentService
    {
        public List<ServerHardware> GetServerHardwares(Guid environmentId)
        {
            var hardwares = new List<ServerHardware>();
            var environmentConnectionData = new EnvironmentsRepository(Configuration.GetAdminConnectionString()).GetEnvironmentConnectionData(environmentId, true);
            if (environmentConnectionData == null)
                return hardwares;

            foreach (var server in new AgentsRepository(Configuration.GetConnectionString(environmentConnectionData)).GetServers(environmentId))
            {
                try
                {
                    UsingServiceClient.Do(AgentCommunicator.BuildAPMAgentServiceConsumer(server.IP), client =>
                    {
                        var hardware = client.GetServerHardware();
                        if (hardware != null)
                            hardwares.Add(hardware);
                    });
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }
            return hardwares;
        }
    }
}
