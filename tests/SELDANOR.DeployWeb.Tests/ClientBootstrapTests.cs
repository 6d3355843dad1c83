using System;
using System.IO;
using Newtonsoft.Json;
using SELDANOR.Data;
using SELDANOR.Deploy.Web.BL;
using SELDANOR.Deploy.Web.BL.Caching;
using SELDANOR.Deploy.Web.DomainModel;
using Xunit;

// The code under test keeps process-wide state (Cache.Default, static consumers), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SELDANOR.DeployWeb.Tests
{
    // The web site's start: read config/<ClientConfigurationFileName> beside the BL assembly, build the
    // Deploy DB connection string from the AdminEntities template, save client settings back and cache them.
    public class ClientBootstrapTests
    {
        [Fact]
        public void ClientJson_GivesConnectionString_AndSavedSettingsAreCached()
        {
            var clientId = Guid.NewGuid();
            Directory.CreateDirectory(BaseManager.ConfigurationFolderPath);
            var path = Path.Combine(BaseManager.ConfigurationFolderPath, "client.json");
            File.WriteAllText(path, JsonConvert.SerializeObject(new ClientRegistrationConfig
            {
                ClientId = clientId,
                ConnectionData = new ConnectionData("127.0.0.1", "Deploy", "deployer", "secret")
            }));

            var connection = new ConfigManager().GetBaseConnectionString();
            Assert.Equal("Deploy", connection.Database);
            Assert.Contains("\"server=127.0.0.1;database=Deploy;uid=deployer;pwd=secret;",
                new ClientSettingsManager(connection).ConnectionString);

            CacheAccessor.Instance.ClearCache(); // the cached dictionaries are gone after this
            new ClientSettingsManager(connection).SaveClientSettings(new ClientSettings { IsOffline = true, Sync = true });

            var saved = JsonConvert.DeserializeObject<ClientRegistrationConfig>(File.ReadAllText(path));
            Assert.True(saved.ClientSettings.IsOffline);
            Assert.Equal("deployer", saved.ConnectionData.Username);
            Assert.True(CacheAccessor.Instance.ClientSettings[clientId].Sync);
        }
    }
}
