/*
 * ConfigurationAccessorManager is static. The first test sets its service URL, consumer and
 * current profile, reads keys through it, and resets the profile to null at the end so later tests
 * start without one. The second test calls Consumer.GetDefaultProfile directly. Each test starts
 * its own SaasConfigurationServiceStub.
 */
using System;
using System.Collections.Generic;
using SELDANOR.SAAS.Common.Configuration;
using SELDANOR.SAAS.Configuration.Client;
using Stubs.SaasConfigurationService;
using Xunit;

namespace SELDANOR.DeployWeb.Tests
{
    // SAAS configuration: 027 ConfigurationAccessorManager reads a key through the 001 Consumer from the
    // configuration service (stand-in on 127.0.0.1) and keeps the profile in the cache.
    public class SaasConfigurationTests
    {
        [Fact]
        public void GetConfiguration_ReadsCurrentProfileOnce_ThenFromCache()
        {
            using (var service = new SaasConfigurationServiceStub())
            {
                var profileId = Guid.NewGuid();
                // The profile is marked as not default and holds two string settings.
                service.AddProfile(profileId, false, new Dictionary<string, string> { { "SMTPPort", "2525" }, { "BaseUrl", "http://127.0.0.1/saas/" } });

                ConfigurationAccessorManager.ConfigurationServiceUrl = service.ApiUrl;
                ConfigurationAccessorManager.ConfigurationConsumer = new Consumer(service.ApiUrl);
                ConfigurationAccessorManager.SetCurrentProfile(profileId);

                Assert.Equal("http://127.0.0.1/saas/", ConfigurationAccessorManager.GetConfiguration("BaseUrl"));
                // The generic overload converts "2525" to 2525. A missing key gives null rather
                // than throwing.
                Assert.Equal(2525, ConfigurationAccessorManager.GetConfiguration<int>("SMTPPort"));
                Assert.Null(ConfigurationAccessorManager.GetConfiguration("NotThere"));
                // ProfileRequests counts profile fetches at the stub. Three lookups led to one
                // fetch, so the later ones came from the cache.
                Assert.Equal(1, service.ProfileRequests);

                ConfigurationAccessorManager.SetCurrentProfile(null);
            }
        }

        [Fact]
        public void Consumer_GetDefaultProfile_ReturnsTheDefault()
        {
            using (var service = new SaasConfigurationServiceStub())
            {
                var defaultId = Guid.NewGuid();
                service.AddProfile(Guid.NewGuid(), false, new Dictionary<string, string>());
                // Of the two profiles, only this one is default. On success, response.Exception is
                // null and Data holds the default profile.
                service.AddProfile(defaultId, true, new Dictionary<string, string> { { "APPLICATION_NAME", "Deploy" } });

                var response = new Consumer(service.ApiUrl).GetDefaultProfile();

                Assert.Null(response.Exception);
                Assert.Equal(defaultId, response.Data.Id);
                Assert.True(response.Data.IsDefault);
                Assert.Equal("Deploy", response.Data.Settings["APPLICATION_NAME"]);
            }
        }
    }
}
