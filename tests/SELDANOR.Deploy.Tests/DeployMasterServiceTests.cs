using System;
using System.ServiceModel;
using SELDANOR.Deploy.Soldavik;
using SELDANOR.Deploy.SoldavikServiceCommunicator.SoldavikLicensingService;
using Xunit;

namespace SELDANOR.Deploy.Tests
{
    /// <summary>
    /// Starts the deploy master's service class (its six WCF hosts from App.config on 127.0.0.1:8751-8756)
    /// and calls it through the 012 client proxies over loopback.
    /// </summary>
    public class DeployMasterServiceTests : IDisposable
    {
        private const string LicensingUrl = "http://127.0.0.1:8752/services/SELDANOR.Deploy.Soldavik.Services.LicensingService/";
        private readonly DeployMasterWindowsService service = new DeployMasterWindowsService();

        public DeployMasterServiceTests()
        {
            service.RunService(new Options());
        }

        public void Dispose()
        {
            service.Stop();
        }

        private static LicensingServiceClient Client()
        {
            return new LicensingServiceClient(new BasicHttpBinding(), new EndpointAddress(LicensingUrl));
        }

        [Fact]
        public void LicensingServiceAnswersThroughTheClientContract()
        {
            using (var client = Client())
            {
                // No licence file for this environment: an empty domain list comes back.
                Assert.Equal("{}", client.GetLicenseForValidate(true, Guid.NewGuid().ToString(), null).Data);
            }
        }

        [Fact]
        public void LicenceAddedOverWcfForAnotherMachineIsRefused()
        {
            var environmentId = Guid.NewGuid();
            var domainId = Guid.NewGuid();
            var applicationId = Guid.NewGuid();
            var content =
                "<License><Data><ClientId>" + Guid.NewGuid() + "</ClientId><EnvironmentId>" + environmentId + "</EnvironmentId>" +
                "<ProductId>" + applicationId + "</ProductId><HardwareId>another-machine</HardwareId><DateGenerated>01/01/2026 00:00:00</DateGenerated>" +
                "<Name>test</Name><IsPermissive>true</IsPermissive><Domains><Domain Id=\"" + domainId + "\"><Limits /><Applications>" +
                "<Application Id=\"" + applicationId + "\" Name=\"App\"><Limits><Limit Code=\"noOfUsers\" Type=\"1\">5</Limit></Limits></Application>" +
                "</Applications></Domain></Domains></Data><LocalData><Domains /></LocalData></License>";

            using (var client = Client())
            {
                client.AddLicenseToList(environmentId.ToString().ToUpper(), content);

                var check = client.CheckApplicationInLicense(domainId, applicationId, environmentId.ToString());
                Assert.False(check.Data);
                Assert.Equal(123, check.Exception.Code);

                var occupy = client.OccupyTenant(domainId, applicationId, Guid.NewGuid(), "user", "add", "company", "role", "noOfUsers", environmentId.ToString(), true);
                Assert.Equal(123, occupy.Data);
            }
        }
    }
}
