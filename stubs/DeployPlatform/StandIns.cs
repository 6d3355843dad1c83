/*
 * Hosts the stand-ins for the deploy master's outside WCF servers on 127.0.0.1, at the addresses
 * the master's App.config gives its clients (009_SELDANORDeploySoldavik/App.config <client>):
 *   8711 Deploy web platform, 8712/8713 agent, 8714/8715 Processor, 8716 APM agent.
 * Run as a program (DeployPlatform.exe <data folder> [master url]) or from a test (StandIns.Start).
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace DeployPlatform
{
    public class StandIns : IDisposable
    {
        public const string MasterUrl = "http://127.0.0.1:8701/services/SELDANOR.Deploy.Soldavik.Services.DeployMasterService/";

        private readonly List<ServiceHost> hosts = new List<ServiceHost>();

        /// <summary>Opens every stand-in. dataFolder holds the platform's catalogue.json and the agent's files;
        /// portBase 8700 gives the ports above (another base shifts them all, e.g. to run beside another master).</summary>
        public static StandIns Start(string dataFolder, string masterUrl = MasterUrl, int portBase = 8700)
        {
            Catalogue.Folder = dataFolder;
            DeployAgent.Folder = System.IO.Path.Combine(dataFolder, "agent");
            DeployAgent.MasterUrl = masterUrl;

            var standIns = new StandIns();
            standIns.Http(typeof(DeployWebPlatform), typeof(IDeploy), $"http://127.0.0.1:{portBase + 11}/services/DeployService.svc");
            standIns.Http(typeof(DeployWebPlatform), typeof(IDeployWebService), $"http://127.0.0.1:{portBase + 11}/services/DeployWebService.svc");
            standIns.Http(typeof(DeployWebPlatform), typeof(IApplicationsService), $"http://127.0.0.1:{portBase + 11}/services/ApplicationsService.svc");
            standIns.Http(typeof(DeployAgent), typeof(IDeploySlaveService), $"http://127.0.0.1:{portBase + 12}/services/DeploySlaveService/");
            standIns.Http(typeof(Processor), typeof(IProcessorDatabaseService), $"http://127.0.0.1:{portBase + 14}/services/DatabaseService/");
            standIns.Tcp(typeof(Processor), typeof(IProcessorStreamService), $"net.tcp://127.0.0.1:{portBase + 15}/services/StreamService/");
            standIns.Http(typeof(ApmAgent), typeof(IAgentService), $"http://127.0.0.1:{portBase + 16}/services/AgentService/");
            return standIns;
        }

        private void Http(Type service, Type contract, string address)
        {
            var host = new ServiceHost(service, new Uri(address));
            host.AddServiceEndpoint(contract, new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue, TransferMode = TransferMode.Streamed }, "");
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            hosts.Add(host);
        }

        private void Tcp(Type service, Type contract, string address)
        {
            var host = new ServiceHost(service, new Uri(address));
            host.AddServiceEndpoint(contract, TcpStreamed(), "");
            host.Open();
            hosts.Add(host);
        }

        /// <summary>
        /// net.tcp as netTcpBinding with security None puts it on the wire (binary encoding, TCP framing), built without the
        /// transaction-flow element: Mono's netTcpBinding always adds it, and its channels leave an ambient (Serializable)
        /// transaction scope on the thread that opens them, which database connections opened later on that thread enlist in.
        /// Mono reads a streamed package as one string content: the reader quota lets packages over 8192 bytes through.
        /// </summary>
        public static CustomBinding TcpStreamed()
        {
            return new CustomBinding(new BinaryMessageEncodingBindingElement { ReaderQuotas = { MaxStringContentLength = int.MaxValue } },
                new TcpTransportBindingElement { TransferMode = TransferMode.Streamed, MaxReceivedMessageSize = int.MaxValue });
        }

        public void Dispose()
        {
            foreach (var host in hosts)
            {
                try { host.Close(); } catch (Exception) { host.Abort(); }
            }
            hosts.Clear();
        }

        public static void Main(string[] args)
        {
            using (Start(args.Length > 0 ? args[0] : Environment.CurrentDirectory, args.Length > 1 ? args[1] : MasterUrl))
            {
                Console.WriteLine("Stand-ins listening on 127.0.0.1:8711-8716. Press Enter to stop.");
                Console.ReadLine();
            }
        }
    }
}
