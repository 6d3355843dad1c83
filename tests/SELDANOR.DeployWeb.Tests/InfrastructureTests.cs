/*
 * Tests InfrastructureManager against a CalraliaUpdaterStub listening on 127.0.0.1. In the first
 * test the stub reports not working, and saving a server must fail with a HandledException that
 * mentions "unreachable". In the second test the server tables are emptied, and GetInfrastructure
 * is expected to add this machine, by local IP and machine name, to the named environment, exactly
 * once across two calls. Requests to the local IP reach the stub through a WebRequest prefix
 * registered with ToStandIn.
 */
using System;
using System.Net;
using SELDANOR.Common;
using SELDANOR.Data;
using SELDANOR.Deploy.Web.DAL;
using SELDANOR.Deploy.Web.BL;
using SELDANOR.Deploy.Web.DomainModel;
using Server = SELDANOR.Deploy.Web.DomainModel.Server;
using Stubs.CalraliaUpdater;
using Xunit;

namespace SELDANOR.DeployWeb.Tests
{
    // Saving a server first asks its Calralia updater (stand-in on 127.0.0.1) whether it works.
    public class InfrastructureTests
    {
        [Fact]
        public void SaveServer_WhenCalraliaDoesNotWork_IsRefusedBeforeTheDatabase()
        {
            using (var calralia = new CalraliaUpdaterStub { IsWorking = false })
            {
                // The database here is never reached by this test, which expects the refusal to
                // come first.
                var manager = new InfrastructureManager(new ConnectionData("127.0.0.1", "Deploy", "u", "p"));
                var error = Assert.Throws<HandledException>(() => manager.SaveServerInfrastructure(new Server { IP = calralia.HostAndPort, Name = "srv" }));
                Assert.Contains("unreachable", error.Message);
            }
        }

        // The Deploy DB: MariaDB on 127.0.0.1 (tests/servers/mariadb.sh), as in DeployDatabaseTests.
        private static readonly ConnectionData DeployDb = new ConnectionData("127.0.0.1", "seldanor_admin", "seldanor", "seldanor");

        // The probe of this machine goes to http://<local IP>/...: sent on to the stand-in on 127.0.0.1 instead.
        private class ToStandIn : IWebRequestCreate
        {
            /// <summary>
            /// Set by the test before the prefix is registered, and read on every Create.
            /// </summary>
            public static string HostAndPort;
            public WebRequest Create(Uri uri) { return WebRequest.CreateDefault(new Uri("http://" + HostAndPort + uri.PathAndQuery)); }
        }

        [Fact]
        public void GetInfrastructure_WithoutServers_AddsThisMachineToTheReleaseEnvironment()
        {
            var localIP = NetworkManager.GetLocalIP();
            var name = "release " + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var context = new AdminEntities(BaseManager.GenerateConnectionString(DeployDb)))
            {
                var stage = new SELDANOR.Deploy.Web.DAL.Stage { Id = Guid.NewGuid(), Name = "Release", Order = 1 };
                context.Stages.Add(stage);
                context.Environments.Add(new SELDANOR.Deploy.Web.DAL.Environment { Id = Guid.NewGuid(), Name = name, Stage = stage });
                context.SaveChanges();
                // "No server defined": the servers other tests left behind go first.
                context.Database.ExecuteSqlCommand("DELETE FROM ServerEnvironments; DELETE FROM Servers");
            }

            using (var calralia = new CalraliaUpdaterStub { IsWorking = true })
            {
                ToStandIn.HostAndPort = calralia.HostAndPort;
                // Every WebRequest.Create for a URI starting with this prefix now goes through
                // ToStandIn. The registration stays in place for the rest of the process.
                WebRequest.RegisterPrefix("http://" + localIP + "/", new ToStandIn());

                // Assert.Single both checks the count and returns the one server.
                var server = Assert.Single(new InfrastructureManager(DeployDb).GetInfrastructure(name));
                Assert.Equal(localIP, server.IP);
                Assert.Equal(System.Environment.MachineName, server.Name);
                Assert.Equal(name, Assert.Single(server.Environments).Name);
                // A second call must still find one server, so the machine is not added again.
                Assert.Single(new InfrastructureManager(DeployDb).GetInfrastructure(name));

                // Removes the server, its links and the Agents rows for this IP, passing the
                // positional parameters @p0 and @p1.
                using (var context = new AdminEntities(BaseManager.GenerateConnectionString(DeployDb)))
                    context.Database.ExecuteSqlCommand("DELETE FROM ServerEnvironments WHERE ServerId = @p0; DELETE FROM Servers WHERE Id = @p0; DELETE FROM Agents WHERE IP = @p1", server.Id, localIP);
            }
        }
    }
}
