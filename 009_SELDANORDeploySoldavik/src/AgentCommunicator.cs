/*
 * Builds WCF client proxies for services on a remote agent host. Each builder creates the client
 * from its default configuration, then points it at an address made from the agent host and a
 * relative path read from app settings. If the host or path is blank, the client keeps its
 * configured endpoint.
 */
using SELDANOR.Deploy.Soldavik.APMAgentServiceReference;
using System.Configuration;
using System.ServiceModel;

namespace SELDANOR.Deploy.Soldavik
{
    class AgentCommunicator
    {
        private static EndpointAddress ComputeAddress(string agentIp, string relativePath)
        {
            if (!string.IsNullOrWhiteSpace(agentIp) && !string.IsNullOrWhiteSpace(relativePath))
            {
                agentIp = "http://" + agentIp + relativePath;
                return new EndpointAddress(agentIp);
            }

            return null;
        }

        public static DeploySlaveServiceReference.DeploySlaveServiceClient BuildAgentServiceConsumer(string agentIp)
        {
            var client = new DeploySlaveServiceReference.DeploySlaveServiceClient();
            var address = ComputeAddress(agentIp, ConfigurationManager.AppSettings["APP:relativeDeploySlaveServiceUrl"]);
            // A null address means the host or setting is blank or missing, and the configured
            // default endpoint stays in use.
            if (address != null)
            {
                client.Endpoint.Address = address;
            }

            return client;
        }

        public static CalraliaDatabaseServiceReference.DatabaseServiceClient BuildAgentDatabaseServiceConsumer(string agentIp)
        {
            var client = new CalraliaDatabaseServiceReference.DatabaseServiceClient();
            var address = ComputeAddress(agentIp, ConfigurationManager.AppSettings["APP:relativeDatabaseSlaveServiceUrl"]);
            if (address != null)
            {
                client.Endpoint.Address = address;
            }

            return client;
        }

        public static LicensingSlaveServiceReference.LicensingSlaveServiceClient
            BuildAgentLicensingServiceConsumer(string agentIp)
        {
            var client = new LicensingSlaveServiceReference.LicensingSlaveServiceClient();
            var address = ComputeAddress(agentIp, ConfigurationManager.AppSettings["APP:relativeLicensingSlaveServiceUrl"]);
            if (address != null)
            {
                client.Endpoint.Address = address;
            }

            return client;
        }

        /// <summary>
        /// Uses net.tcp instead of http and does not call ComputeAddress.
        /// </summary>
        public static CalraliaStreamServiceReference.StreamServiceClient BuildAgentStreamServiceConsumer(string agentIp)
        {
            var client = new CalraliaStreamServiceReference.StreamServiceClient();

            if (!string.IsNullOrWhiteSpace(agentIp))
            {
                var serviceUrl = ConfigurationManager.AppSettings["APP:relativeSlaveStreamServiceUrl"];
                agentIp = "net.tcp://" + agentIp + serviceUrl;

                client.Endpoint.Address = new EndpointAddress(agentIp);
            }

            return client;
        }

        public static AgentServiceClient BuildAPMAgentServiceConsumer(string agentIp)
        {
            var client = new AgentServiceClient();
            // Reads its path from an "APMAGENT:" key rather than the "APP:" keys used by the other
            // builders.
            var address = ComputeAddress(agentIp, ConfigurationManager.AppSettings["APMAGENT:ServiceRelativePath"]);
            if (address != null)
            {
                client.Endpoint.Address = address;
            }

            return client;
        }
    }
}
