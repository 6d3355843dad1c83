using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Text;
using System.Threading;
using SELDANOR.Deploy.SoldavikServiceCommunicator.SoldavikLicensingService;
using SELDANOR.Deploy.SoldavikServiceCommunicator.SoldavikService;
using Xunit;

namespace SELDANOR.Deploy.Tests
{
    /// <summary>
    /// Starts the deploy master as its console program (mono SELDANOR.Deploy.Soldavik.exe, its six WCF hosts
    /// from the exe's config on 127.0.0.1:8701-8706), calls it through the 012 client proxy over loopback and
    /// stops it with the typed command "q".
    /// </summary>
    public class DeployMasterServiceTests : IDisposable
    {
        private const string LicensingUrl = "http://127.0.0.1:8702/services/SELDANOR.Deploy.Soldavik.Services.LicensingService/";
        private const string DeployMasterUrl = "http://127.0.0.1:8701/services/SELDANOR.Deploy.Soldavik.Services.DeployMasterService/";
        private readonly Process program;
        private readonly StringBuilder output = new StringBuilder();

        public DeployMasterServiceTests()
        {
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            program = Process.Start(new ProcessStartInfo("mono", "SELDANOR.Deploy.Soldavik.exe")
            {
                WorkingDirectory = directory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // The console loop prompts once every host is open and every engine has been started.
            var prompted = new ManualResetEventSlim();
            program.OutputDataReceived += (sender, e) => { if (e.Data != null) { output.AppendLine(e.Data); if (e.Data.StartsWith("Press q to exit")) prompted.Set(); } };
            program.ErrorDataReceived += (sender, e) => { if (e.Data != null) output.AppendLine(e.Data); };
            program.BeginOutputReadLine();
            program.BeginErrorReadLine();
            if (!prompted.Wait(60000))
            {
                program.Kill();
                Assert.Fail(output.ToString());
            }
        }

        public void Dispose()
        {
            program.StandardInput.WriteLine("q");
            var exited = program.WaitForExit(60000);
            if (!exited)
                program.Kill();
            Assert.True(exited);
        }

        private static LicensingServiceClient Client()
        {
            return new LicensingServiceClient(new BasicHttpBinding(), new EndpointAddress(LicensingUrl));
        }

        [Fact]
        public void ServicesAnswerThroughTheClientContracts()
        {
            using (var client = Client())
            {
                // No licence file for this environment: an empty domain list comes back.
                Assert.Equal("{}", client.GetLicenseForValidate(true, Guid.NewGuid().ToString(), null).Data);
            }
            using (var client = new DeployMasterServiceClient(new BasicHttpBinding(), new EndpointAddress(DeployMasterUrl)))
            {
                // WEB:Protocol + WEB:Host + ":" + WEB:Port of the exe's config.
                Assert.Equal("http://127.0.0.1:8711/", client.GetDeployWebUrl());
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
                // Upper-case key: the registry keys licences by the lower-cased environment id.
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
