/*
 * Hosts a small WCF echo service over BasicHttpBinding on a loopback port. The tests check that
 * UsingServiceClient.Do runs the given call, lets service faults and connection errors reach the
 * caller, and leaves the client Closed in each case. EchoHost is an xUnit class fixture, so one
 * host is opened before the first WcfTests test and closed by Dispose after the last. Each test
 * builds its own EchoClient against the host's Address.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using SELDANOR.Web;
using Xunit;

namespace SELDANOR.SharedLibs.Tests
{
    [ServiceContract]
    public interface IEchoService
    {
        [OperationContract]
        string Echo(string text);

        [OperationContract]
        string Fail(string text);
    }

    public class EchoService : IEchoService
    {
        public string Echo(string text) { return "echo:" + text; }

        /// <summary>
        /// A FaultException crosses the wire as a SOAP fault and arrives at the client as a
        /// FaultException, which the fault test expects to pass through Do to the caller.
        /// </summary>
        public string Fail(string text) { throw new FaultException("refused: " + text); }
    }

    public class EchoClient : ClientBase<IEchoService>, IEchoService
    {
        /// <summary>
        /// Client and host both use a default BasicHttpBinding, so their settings match without any
        /// configuration file.
        /// </summary>
        public EchoClient(string address) : base(new BasicHttpBinding(), new EndpointAddress(address)) { }

        public string Echo(string text) { return Channel.Echo(text); }

        public string Fail(string text) { return Channel.Fail(text); }
    }

    public sealed class EchoHost : IDisposable
    {
        readonly ServiceHost host;

        public EchoHost()
        {
            Address = FreeAddress();
            host = new ServiceHost(typeof(EchoService));
            host.AddServiceEndpoint(typeof(IEchoService), new BasicHttpBinding(), Address);
            host.Open();
        }

        public string Address { get; private set; }

        public static string FreeAddress()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port + "/echo";
        }

        public void Dispose() { host.Close(); }
    }

    public class WcfTests : IClassFixture<EchoHost>
    {
        readonly EchoHost host;

        public WcfTests(EchoHost host) { this.host = host; }

        [Fact]
        public void Call_runs_and_the_client_is_closed()
        {
            string result = null;
            var client = new EchoClient(host.Address);

            UsingServiceClient.Do<EchoClient>(client, c => result = c.Echo("hi"));

            Assert.Equal("echo:hi", result);
            // The state is read after Do returns, so Do must have closed the client, or aborted
            // it, which also ends in Closed.
            Assert.Equal(CommunicationState.Closed, client.State);
        }

        [Fact]
        public void Fault_reaches_the_caller_and_the_client_is_released()
        {
            var client = new EchoClient(host.Address);

            Assert.Throws<FaultException>(() => UsingServiceClient.Do(client, c => c.Fail("x")));

            Assert.Equal(CommunicationState.Closed, client.State);
        }

        [Fact]
        public void Unreachable_service_gives_its_own_error_not_a_faulted_channel_error()
        {
            // Nothing listens on a fresh FreeAddress, so the call cannot connect; the test wants
            // that connection error itself, not the CommunicationObjectFaultedException that
            // closing a faulted channel raises.
            var client = new EchoClient(EchoHost.FreeAddress());

            var error = Assert.ThrowsAny<CommunicationException>(() => UsingServiceClient.Do(client, c => c.Echo("x")));

            Assert.IsNotType<CommunicationObjectFaultedException>(error);
            Assert.Equal(CommunicationState.Closed, client.State);
        }
    }
}
