using SELDANOR.Common;
using SELDANOR.Data;
using SELDANOR.Deploy.Web.BL;
using SELDANOR.Deploy.Web.DomainModel;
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
                var manager = new InfrastructureManager(new ConnectionData("127.0.0.1", "Deploy", "u", "p"));
                var error = Assert.Throws<HandledException>(() => manager.SaveServerInfrastructure(new Server { IP = calralia.HostAndPort, Name = "srv" }));
                Assert.Contains("unreachable", error.Message);
            }
        }
    }
}
