/*
 * Each test starts its own master process through Start, which rewrites the config beside the exe,
 * launches mono with redirected streams and blocks until the first "Press q to exit" prompt. The
 * stdout handler releases the prompts semaphore once per prompt line and WaitForPrompt takes one
 * release, so a test can type a command and wait for it to finish. Tests talk to the process over
 * WCF clients built on the URLs Start stored, or through its standard input. Dispose sends "q",
 * requires exit within 60 s, and runs the registered cleanup actions in order even when that check
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using DeployPlatform;
using MySql.Data.MySqlClient;
using SELDANOR.Deploy.SoldavikServiceCommunicator.SoldavikLicensingService;
using SELDANOR.Deploy.SoldavikServiceCommunicator.SoldavikService;
using Xunit;

namespace SELDANOR.Deploy.Tests
{
    /// <summary>
    /// Starts the deploy master as its console program (mono SELDANOR.Deploy.Soldavik.exe) with its six WCF hosts moved
    /// to free loopback ports in the config beside the exe, calls it through the 012 client proxies and stops it with
    /// the typed command "q". The -U test needs the admin database (tests/servers/mariadb.sh).
    /// </summary>
    public class DeployMasterServiceTests : IDisposable
    {
        /// <summary>
        /// AutoEnlist=false keeps these connections out of any ambient transaction left on the
        /// thread.
        /// </summary>
        private const string Db = "server=127.0.0.1;port=3306;database=seldanor_admin;uid=seldanor;pwd=seldanor;SslMode=None;CharSet=utf8mb4;commandinterceptors=MySqlCollation.CollationInterceptor,MySqlCollation;AutoEnlist=false";
        private readonly string directory = AppDomain.CurrentDomain.BaseDirectory;
        private readonly StringBuilder output = new StringBuilder();
        /// <summary>
        /// Starts at zero: one release per prompt line, one take per WaitForPrompt.
        /// </summary>
        private readonly SemaphoreSlim prompts = new SemaphoreSlim(0);
        /// <summary>
        /// Each entry swallows its own exceptions, so one failing step does not skip the rest.
        /// </summary>
        private readonly List<IDisposable> cleanup = new List<IDisposable>();
        private Process program;
        private string licensingUrl, deployMasterUrl;

        /// <summary>
        /// settings are key/value pairs for appSettings; Single throws when a key is missing or
        /// repeated, so only existing keys can be set.
        /// </summary>
        private void Start(string arguments, params string[] settings)
        {
            var path = Path.Combine(directory, "SELDANOR.Deploy.Soldavik.exe.config");
            var config = XDocument.Load(path);
            // Each service gets one free port for all of its baseAddress and address attributes,
            // keeping base and endpoint addresses in step.
            foreach (var service in config.Descendants("service"))
            {
                var port = FreePort();
                foreach (var address in service.Descendants().Attributes().Where(a => a.Name == "baseAddress" || a.Name == "address"))
                    address.Value = Regex.Replace(address.Value, @"127\.0\.0\.1:\d+", "127.0.0.1:" + port);
            }
            for (int i = 0; i < settings.Length; i += 2)
                config.Root.Element("appSettings").Elements("add").Single(e => (string)e.Attribute("key") == settings[i]).SetAttributeValue("value", settings[i + 1]);
            // Saved in place, so the next test starts from the ports written here; the regex
            // replaces whatever port is present.
            config.Save(path);
            // Matches the base address ending in "." plus the name and "/", e.g.
            // ".LicensingService/"; First throws when none does.
            Func<string, string> url = name => config.Descendants("add").Select(e => (string)e.Attribute("baseAddress")).First(a => a != null && a.EndsWith("." + name + "/"));
            licensingUrl = url("LicensingService");
            deployMasterUrl = url("DeployMasterService");

            // arguments follow the exe name, such as "-U wins"; an empty string starts the program
            // with no options.
            program = Process.Start(new ProcessStartInfo("mono", "SELDANOR.Deploy.Soldavik.exe " + arguments)
            {
                WorkingDirectory = directory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // The console loop prompts once every host is open and every engine has been started, and again after each command.
            program.OutputDataReceived += (sender, e) => { if (e.Data != null) { lock (output) output.AppendLine(e.Data); if (e.Data.StartsWith("Press q to exit")) prompts.Release(); } };
            program.ErrorDataReceived += (sender, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            program.BeginOutputReadLine();
            program.BeginErrorReadLine();
            // Start returns only after the first prompt, so the hosts are open for the clients.
            WaitForPrompt();
        }

        private void WaitForPrompt()
        {
            // Gives up after 60 s, kills the process and fails with its output so far.
            if (!prompts.Wait(60000))
            {
                program.Kill();
                Assert.Fail(output.ToString());
            }
        }

        public void Dispose()
        {
            try
            {
                // With no process started only the cleanup runs; the return still passes through
                // finally.
                if (program == null)
                    return;
                program.StandardInput.WriteLine("q");
                var exited = program.WaitForExit(60000);
                if (!exited)
                    program.Kill();
                // Asserted after Kill, so a hung process is stopped but still fails the test.
                Assert.True(exited);
            }
            finally
            {
                cleanup.ForEach(el => el.Dispose());
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private LicensingServiceClient Client()
        {
            // A new client per use; its URL is set only by Start.
            return new LicensingServiceClient(new BasicHttpBinding(), new EndpointAddress(licensingUrl));
        }

        private static string Licence(Guid environmentId, Guid domainId, Guid applicationId)
        {
            // HardwareId "another-machine" ties the licence to a different machine; it is
            // permissive, with one domain holding one application limited to 5 noOfUsers.
            return "<License><Data><ClientId>" + Guid.NewGuid() + "</ClientId><EnvironmentId>" + environmentId + "</EnvironmentId>" +
                "<ProductId>" + applicationId + "</ProductId><HardwareId>another-machine</HardwareId><DateGenerated>01/01/2026 00:00:00</DateGenerated>" +
                "<Name>test</Name><IsPermissive>true</IsPermissive><Domains><Domain Id=\"" + domainId + "\"><Limits /><Applications>" +
                "<Application Id=\"" + applicationId + "\" Name=\"App\"><Limits><Limit Code=\"noOfUsers\" Type=\"1\">5</Limit></Limits></Application>" +
                "</Applications></Domain></Domains></Data><LocalData><Domains /></LocalData></License>";
        }

        private static void Query(string sql, params object[] args)
        {
            using (var connection = new MySqlConnection(Db))
            {
                connection.Open();
                var command = new MySqlCommand(sql, connection);
                // Every argument is bound as its string form, so Guids go in as text.
                for (int i = 0; i < args.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, args[i].ToString());
                // No result is read; callers use it only for inserts and deletes.
                command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void ServicesAnswerThroughTheClientContracts()
        {
            Start("");
            using (var client = Client())
            {
                // No licence file for this environment: an empty domain list comes back.
                Assert.Equal("{}", client.GetLicenseForValidate(true, Guid.NewGuid().ToString(), null).Data);
            }
            using (var client = new DeployMasterServiceClient(new BasicHttpBinding(), new EndpointAddress(deployMasterUrl)))
            {
                // WEB:Protocol + WEB:Host + ":" + WEB:Port of the exe's config.
                Assert.Equal("http://127.0.0.1:8718/", client.GetDeployWebUrl());
            }
        }

        [Fact]
        public void LicenceAddedOverWcfForAnotherMachineIsRefused()
        {
            Start("");
            var environmentId = Guid.NewGuid();
            var domainId = Guid.NewGuid();
            var applicationId = Guid.NewGuid();
            // The licence file is named by the environment id, which Guid.ToString writes in lower
            // case.
            cleanup.Add(new Cleanup(() => File.Delete(Path.Combine(directory, "licenses", environmentId + ".lic"))));

            using (var client = Client())
            {
                // Upper-case key: the registry keys licences by the lower-cased environment id.
                client.AddLicenseToList(environmentId.ToString().ToUpper(), Licence(environmentId, domainId, applicationId));

                // Both calls are expected to report code 123 for this licence:
                // CheckApplicationInLicense in its Exception, OccupyTenant as its Data.
                var check = client.CheckApplicationInLicense(domainId, applicationId, environmentId.ToString());
                Assert.False(check.Data);
                Assert.Equal(123, check.Exception.Code);

                var occupy = client.OccupyTenant(domainId, applicationId, Guid.NewGuid(), "user", "add", "company", "role", "noOfUsers", environmentId.ToString(), true);
                Assert.Equal(123, occupy.Data);
            }
        }

        [Fact]
        public void LicenceFileDroppedInTheFolderIsPickedUpByTheLicenseStore()
        {
            Start("");
            var environmentId = Guid.NewGuid();
            var domainId = Guid.NewGuid();
            var applicationId = Guid.NewGuid();
            var file = Path.Combine(directory, "licenses", environmentId + ".lic");
            // Registered before the file exists, so it is removed even if the test fails midway.
            cleanup.Add(new Cleanup(() => File.Delete(file)));

            using (var client = Client())
            {
                // Unknown environment: the registry has no manager, the call faults.
                Assert.ThrowsAny<FaultException>(() => client.CheckApplicationInLicense(domainId, applicationId, environmentId.ToString()));

                // Written under .tmp and then moved, so the .lic name appears only with the whole
                // content.
                File.WriteAllText(file + ".tmp", Licence(environmentId, domainId, applicationId));
                File.Move(file + ".tmp", file);

                SELDANOR.Common.Response<bool> check = null;
                // Up to 120 attempts 250 ms apart, about 30 s, ending with the first call that
                // does not fault.
                for (int i = 0; i < 120 && check == null; i++)
                {
                    try { check = client.CheckApplicationInLicense(domainId, applicationId, environmentId.ToString()); }
                    catch (FaultException) { Thread.Sleep(250); }
                }
                // Loaded (for another machine, so invalid).
                Assert.Equal(123, check?.Exception.Code);
            }
        }

        [Fact]
        public void LicensingMailCommandSendsNothingWithoutAValidPermissiveLicence()
        {
            // aiosmtpd's Mailbox handler keeps received mail as a maildir here; the loop below
            // waits up to 30 s for its new subfolder as the sign the sink is ready.
            var mailbox = Path.Combine(Path.GetTempPath(), "master2-mail-" + Guid.NewGuid().ToString("N"));
            var port = FreePort();
            var sink = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + port + " -c aiosmtpd.handlers.Mailbox " + mailbox) { UseShellExecute = false });
            cleanup.Add(new Cleanup(() => { sink.Kill(); sink.WaitForExit(); }));
            for (int i = 0; i < 120 && !Directory.Exists(Path.Combine(mailbox, "new")); i++)
                Thread.Sleep(250);
            // One user added beyond the limits waits for the daily report (LicensingEngine.WriteInFile's format).
            var usersFile = Path.Combine(directory, "licensing", "newusers.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(usersFile));
            // One user entry and no companies; the test later requires this file still to exist.
            File.WriteAllText(usersFile, "<data><users><user Username=\"u\" UserId=\"" + Guid.NewGuid() + "\" Action=\"add\" Application=\"App\" Role=\"r\" Domain=\"\" Company=\"c\" Date=\"01-01-2026 10:00:00\" /></users><companies /></data>");
            cleanup.Add(new Cleanup(() => File.Delete(usersFile)));
            // Started only after the users file exists, with the mail settings pointing at the
            // sink's port.
            Start("", "APP:Email:Host", "127.0.0.1", "APP:Email:Port", port.ToString());
            var environmentId = Guid.NewGuid();
            using (var client = Client())
                client.AddLicenseToList(environmentId.ToString(), Licence(environmentId, Guid.NewGuid(), Guid.NewGuid()));
            // Deletes the licence file kept under this environment id.
            cleanup.Add(new Cleanup(() => File.Delete(Path.Combine(directory, "licenses", environmentId + ".lic"))));

            // Typed command 1 sends the licensing report now; the loop prompts again once SendEmail has returned.
            program.StandardInput.WriteLine("1");
            // The second prompt comes once command 1 has finished, so the mailbox can be checked
            // right after.
            WaitForPrompt();

            // The only permissive licence is for another machine (and under Mono no machine has a hardware id), so no
            // LocalData file is made and nothing goes out; the entries stay for the next report.
            Assert.Empty(Directory.GetFiles(Path.Combine(mailbox, "new")));
            Assert.True(File.Exists(usersFile));
        }

        [Fact]
        public void UninstallOptionAsksTheAgentsHoldingComponentsOfThatType()
        {
            // An agent on 127.0.0.1 holding a Windows service component (type 3) installed in a folder of this machine, in the
            // admin database, and that agent's DeploySlaveService (the stand-in of stubs/DeployPlatform) on a free port.
            Guid agentId = Guid.NewGuid(), componentId = Guid.NewGuid(), agentComponentId = Guid.NewGuid();
            // A temporary root for the component, with the installed folder wins inside it.
            var root = Path.Combine(Path.GetTempPath(), "master2-" + agentId.ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "wins"));
            // A file inside wins, so the folder's removal can be seen.
            File.WriteAllText(Path.Combine(root, "wins", "service.exe"), "installed");
            cleanup.Add(new Cleanup(() => Directory.Delete(root, true)));
            Query("INSERT INTO Components (Id, Name, Type, IsActive) VALUES (@p0, 'master2', 3, 1)", componentId);
            Query("INSERT INTO Agents (Id, Name, IP, DateCreated, IsActive) VALUES (@p0, 'master2', '127.0.0.1', NOW(), 1)", agentId);
            // DeployRootPath root and DeployRelativePath wins together name the folder made above.
            Query("INSERT INTO AgentComponents (Id, AgentId, ComponentId, IsActive, DeployRootPath, DeployRelativePath) VALUES (@p0, @p1, @p2, 1, @p3, 'wins')", agentComponentId, agentId, componentId, root);
            // Used by both the cleanup and the final check; child rows are deleted before the rows
            // they refer to.
            const string delete = "DELETE FROM AgentComponents WHERE Id = @p0; DELETE FROM Agents WHERE Id = @p1; DELETE FROM Components WHERE Id = @p2";
            cleanup.Add(new Cleanup(() => Query(delete, agentComponentId, agentId, componentId)));
            var port = FreePort();
            var host = new ServiceHost(typeof(DeployAgent));
            // The endpoint's port and path match the APP:relativeDeploySlaveServiceUrl value
            // passed to Start.
            host.AddServiceEndpoint(typeof(IDeploySlaveService), new BasicHttpBinding(), "http://127.0.0.1:" + port + "/services/DeploySlaveService/");
            host.Open();
            cleanup.Add(new Cleanup(() => host.Close()));

            // -U runs in DeployEngine.Start, before the console prompts.
            Start("-U wins", "APP:relativeDeploySlaveServiceUrl", ":" + port + "/services/DeploySlaveService/");

            // The agent read the component's folder from the admin database the master named and removed it.
            Assert.False(Directory.Exists(Path.Combine(root, "wins")), output.ToString());
            // Only the relative folder is removed; the root is left for cleanup.
            Assert.True(Directory.Exists(root));

            // While the master runs, its reads hold no locks: the rows it read can be deleted.
            Query("SET SESSION innodb_lock_wait_timeout = 10; " + delete, agentComponentId, agentId, componentId);
        }

        /// <summary>
        /// Wraps an action as IDisposable for the cleanup list; Dispose swallows any exception the
        /// action throws.
        /// </summary>
        private class Cleanup : IDisposable
        {
            private readonly Action action;

            public Cleanup(Action action)
            {
                this.action = action;
            }

            public void Dispose()
            {
                try { action(); } catch (Exception) { }
            }
        }
    }
}
