/*
 * Stands in for the APM agent on each server:
 *   IAgentService (http://<server>:<port>/services/AgentService/) - 009 APMAgentServiceReference
 * Only the operation 009 calls: the hardware of the server it runs on (ServerHardware carries no members yet).
 */
using System.ServiceModel;
using SELDANOR.Platform.Entities.Hardware;

namespace DeployPlatform
{
    [ServiceContract(Name = "IAgentService", Namespace = "http://www.vendor.example")]
    public interface IAgentService
    {
        [OperationContract] ServerHardware GetServerHardware();
    }

    public class ApmAgent : IAgentService
    {
        public ServerHardware GetServerHardware()
        {
            return new ServerHardware();
        }
    }
}
