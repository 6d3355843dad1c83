/*
 * Serves streams by relaying them from elsewhere. Database packages come from the agent that owns
 * a SQL instance, package streams come from a processor's stream service, and file paths are read
 * through DeployEngine. Each relay method opens a client, captures the returned stream inside the
 * callback, and returns it once the client call is done. Both relay methods set
 * AutoDisposeParameters. BuildClient creates the processor client from configuration, raises its
 * binary encoder's string quota, and, when an address is given, points the endpoint at net.tcp
 * using a relative path from app settings.
 */
using SELDANOR.Deploy.Soldavik.DL;
using SELDANOR.Platform.Entities.Infrastructure;
using Agent = SELDANOR.Platform.Entities.Infrastructure.Agent;
using Action = SELDANOR.Platform.Entities.CopyAction.Action;
using SELDANOR.Web;
using System;
using System.IO;
using SELDANOR.Common;
using SELDANOR.Platform.Entities;
using SELDANOR.Tasks;
using System.ServiceModel;
using System.Configuration;
using System.ServiceModel.Channels;
using SELDANOR.Deploy.Soldavik.ProcessorStreamServiceReference;
using SELDANOR.Deploy.Soldavik.ProcessorDatabaseServiceReference;

namespace SELDANOR.Deploy.Soldavik.Services
{
    public class StreamService : BaseService, IStreamService
    {
        [OperationBehavior(AutoDisposeParameters = true)]
        public Stream DownloadDatabasePackage(int sqlInstanceId, Guid taskId)
        {
            // The agent's IP selects which agent stream service is called; a null agent would
            // throw at agent.IP.
            Agent agent = GetAgentBySqlInstanceId(sqlInstanceId);
            Stream stream = null;
            UsingServiceClient.Do(AgentCommunicator.BuildAgentStreamServiceConsumer(agent.IP), client =>
            {
                stream = client.DownloadDatabasePackage(taskId);
            });

            return stream;
        }

        [OperationBehavior(AutoDisposeParameters = true)]
        public Stream GetPackageStream(Guid packageCreationTaskId, string processorUrl = null)
        {
            Stream packageStream = null;
            // processorUrl is handed to BuildClient as a host, not as a full URL; it is prefixed
            // with net.tcp there.
            UsingServiceClient.Do<StreamServiceClient>(BuildClient(processorUrl), client =>
                packageStream = client.GetPackageStream(packageCreationTaskId)
            );
            return packageStream;
        }

        public Stream GetFileStream(string filePath)
        {
            return DeployEngine.Instance.GetFile(filePath);
        }

        private StreamServiceClient BuildClient(string processorIp = null)
        {
            var binding = new StreamServiceClient();
            // Mono does not apply the readerQuotas of the config's binaryMessageEncoding: without this a package over 8192 bytes faults.
            if (binding.Endpoint.Binding is CustomBinding custom)
                custom.Elements.Find<BinaryMessageEncodingBindingElement>().ReaderQuotas.MaxStringContentLength = int.MaxValue;

            if (!string.IsNullOrWhiteSpace(processorIp))
            {
                var relativeUrl = ConfigurationManager.AppSettings["APP:relativeProcessorStreamServiceUrl"];
                var address = "net.tcp://" + processorIp + relativeUrl;
                binding.Endpoint.Address = new EndpointAddress(address);
            }

            return binding;
        }
    }
}
