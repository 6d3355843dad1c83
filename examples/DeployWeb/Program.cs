// Example of the Deploy web's SAAS configuration path (001 client, 027 accessor): starts the SAAS
// configuration service stand-in of stubs/ in-process on 127.0.0.1, reads the default profile through
// the Consumer, then reads settings of the current profile as the web code does (cached after the first call).
// Usage: DeployWeb.exe
using System;
using System.Collections.Generic;
using SELDANOR.SAAS.Common.Configuration;
using SELDANOR.SAAS.Configuration.Client;
using Stubs.SaasConfigurationService;

class Program
{
    static int Main(string[] args)
    {
        using (var service = new SaasConfigurationServiceStub())
        {
            var tenantProfile = Guid.NewGuid();
            service.AddProfile(Guid.NewGuid(), true, new Dictionary<string, string> { { "APPLICATION_NAME", "Deploy" } });
            service.AddProfile(tenantProfile, false, new Dictionary<string, string> { { "SMTPPort", "2525" }, { "BaseUrl", "http://127.0.0.1/saas/" } });
            Console.WriteLine("Configuration service stand-in at {0}", service.ApiUrl);

            var consumer = new Consumer(service.ApiUrl);
            var response = consumer.GetDefaultProfile();
            if (response.Exception != null)
            {
                Console.Error.WriteLine(response.Exception.Message);
                return 1;
            }
            Console.WriteLine("Default profile {0}: APPLICATION_NAME = {1}", response.Data.Id, response.Data.Settings["APPLICATION_NAME"]);

            ConfigurationAccessorManager.ConfigurationServiceUrl = service.ApiUrl;
            ConfigurationAccessorManager.ConfigurationConsumer = consumer;
            ConfigurationAccessorManager.SetCurrentProfile(tenantProfile);
            Console.WriteLine("Profile {0}: BaseUrl = {1}, SMTPPort = {2}", tenantProfile,
                ConfigurationAccessorManager.GetConfiguration("BaseUrl"), ConfigurationAccessorManager.GetConfiguration<int>("SMTPPort"));
            Console.WriteLine("Missing key: {0}", ConfigurationAccessorManager.GetConfiguration("NotThere") ?? "(null)");
            Console.WriteLine("Profile requests served: {0}", service.ProfileRequests);
        }
        return 0;
    }
}
