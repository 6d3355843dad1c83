using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using DeployPlatform;
using SELDANOR.Logger;
using SELDANOR.Platform.Entities.SettingsVerification;
using SELDANOR.Platform.Entities.Deployment;
using SELDANOR.Platform.Entities.Deployment.Requests;
using Xunit;

namespace SELDANOR.Deploy.EndToEnd.Tests
{
    /// <summary>
    /// Jobs of the deploy master, each from its own WCF entry point to the stand-ins and back.
    /// Needs tests/servers/mariadb.sh and tests/servers/start-ftp.sh.
    /// </summary>
    [Collection("master")]
    public class DeployJobsTests
    {
        /// <summary>
        /// One instance per test run, shared by every class in the "master" collection; the master
        /// process, environment and agent it set up are reused by each test below.
        /// </summary>
        private readonly MasterFixture fixture;

        public DeployJobsTests(MasterFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Returns the installation id as soon as the master has queued the request; the install
        /// itself is not awaited, so callers follow with WaitForResult.
        /// </summary>
        private Guid InstallApplication(Guid applicationId, Component component, string installRoot, Dictionary<string, string> files)
        {
            Prepare(applicationId, component, installRoot, files);
            return Queue(applicationId);
        }

        /// <summary>
        /// AddComponent inserts an active Components row and an AgentComponents row that assigns it
        /// to the fixture's agent, with installRoot as DeployRootPath. Publish zips the files as
        /// 1.0.0.zip, uploads them under SourceRelativePath/main on FTP and appends a
        /// CatalogueVersion to catalogue.json. Publish also overwrites component.Versions.
        /// </summary>
        private void Prepare(Guid applicationId, Component component, string installRoot, Dictionary<string, string> files)
        {
            fixture.AddComponent(component.Id, component.Name, component.Type, installRoot, component.DeployRelativePath);
            fixture.Publish(applicationId, component, "1.0.0", files);
        }

        /// <summary>
        /// A fresh client per call, closed by the using. The request carries the admin connection
        /// data, the fixture's environment and client, and the user name "e2e".
        /// </summary>
        private Guid Queue(Guid applicationId)
        {
            using (var client = fixture.Master())
                return client.QueueApplicationInstall(new ApplicationInstallRequest(MasterFixture.Admin, 0, fixture.EnvironmentId, applicationId) { ClientId = fixture.ClientId, UserName = "e2e" });
        }

        /// <summary>
        /// A new Id and a random "e2e-" + 32-hex-digit FTP folder per call keep one test's
        /// component rows and uploads apart from another's. DeployRelativePath equals the name, so
        /// the agent installs into installRoot/name.
        /// </summary>
        private static Component WebService(string name)
        {
            return new Component { Id = Guid.NewGuid(), Name = name, Type = ComponentTypes.WebService, DeployRelativePath = name, SourceRelativePath = "e2e-" + Guid.NewGuid().ToString("N"), Order = 1 };
        }

        [Fact]
        public void InstallsAnApplicationVersionThroughTheAgent()
        {
            var applicationId = Guid.NewGuid();
            var component = WebService("api");
            // The folder the component's AgentComponents row names as its root; files land in
            // server1/api.
            var installRoot = Path.Combine(fixture.Folder, "server1");

            // Snapshot of the messages already in the maildir's "new" folder, so the Except below
            // isolates this install's message. The folder only exists once a first mail has
            // arrived, hence the empty array.
            var mails = Directory.Exists(Path.Combine(fixture.Mail, "new")) ? Directory.GetFiles(Path.Combine(fixture.Mail, "new")) : new string[0];
            var installationId = InstallApplication(applicationId, component, installRoot,
                new Dictionary<string, string> { { "bin/api.txt", "api 1.0.0" }, { "Web.config", "<configuration />" } });
            var result = fixture.WaitForResult(installationId);

            // The failure message carries both the install exception and everything the master has
            // printed so far.
            Assert.True(result.IsSuccess, result.Exception + fixture.Output);
            // The agent unzipped the package the master downloaded from FTP into the component's folder.
            Assert.Equal("api 1.0.0", File.ReadAllText(Path.Combine(installRoot, "api", "bin", "api.txt")));
            // Status and version recorded in the environment database, with the installation log.
            Assert.Equal((short)InstallationStatus.Successful, Convert.ToInt16(MasterFixture.Query("SELECT Status FROM Installations WHERE Id = @p0", installationId).Single()[0]));
            // The agent's component row now records the published version, stored as text and
            // compared as the string "1.0.0".
            Assert.Equal("1.0.0", MasterFixture.Query("SELECT Version FROM AgentComponents WHERE ComponentId = @p0", component.Id).Single()[0]);
            // Each row is an object array; column 0 is the message text.
            var logs = MasterFixture.Query("SELECT Message FROM InstallationLogs WHERE InstallationId = @p0", installationId).Select(el => (string)el[0]).ToList();
            Assert.Contains("Component api version 1.0.0 installed on server e2e-server", logs);
            Assert.Contains("Finished installing application.", logs);
            // The report e-mail, with the Excel log attached, to the configured addresses and the client's contacts from the platform.
            var mail = File.ReadAllText(Directory.GetFiles(Path.Combine(fixture.Mail, "new")).Except(mails).Single());
            Assert.Contains("client@localhost", mail);
            Assert.Contains("Installation report on environment E2E (Success)", mail);
            Assert.Contains("InstallationReport_E2E_", mail);
        }

        [Fact]
        public void InstallsEveryQueuedRequestInTurn()
        {
            // Two applications queued back to back: the first is dequeued while the second still waits.
            Guid firstApplication = Guid.NewGuid(), secondApplication = Guid.NewGuid();
            // Both applications are prepared before either is queued, so the second Queue call
            // reaches the master while the first install may still be running. Both use the same
            // server3 root.
            Prepare(firstApplication, WebService("first"), Path.Combine(fixture.Folder, "server3"), new Dictionary<string, string> { { "a.txt", "a" } });
            Prepare(secondApplication, WebService("second"), Path.Combine(fixture.Folder, "server3"), new Dictionary<string, string> { { "b.txt", "b" } });
            var first = Queue(firstApplication);
            var second = Queue(secondApplication);

            // Only the absence of an exception is asserted for each result, in queue order.
            Assert.Null(fixture.WaitForResult(first).Exception);
            Assert.Null(fixture.WaitForResult(second).Exception);
        }

        [Fact]
        public void CreatesAnOfflineInstallPackageFromTheCommandLine()
        {
            var applicationId = Guid.NewGuid();
            var component = WebService("offline");
            // The platform holds 1.5.0 (the client's current version, named in the request), 2.0.0 and 2.1.0.
            var versions = new[] { "1.5.0", "2.0.0", "2.1.0" }.Select(el => fixture.Publish(applicationId, new Component { Id = component.Id, Name = component.Name, Type = component.Type, SourceRelativePath = component.SourceRelativePath }, el, new Dictionary<string, string> { { "o.txt", el } })).ToList();
            // Publish gives each version the highest existing Id plus one, so versions[2] (2.1.0)
            // has the highest Id.
            var version = versions[2];
            var request = Path.Combine(fixture.Folder, "request.json");
            // The request names versions[0], 1.5.0, as the client's current version. The asserts
            // below show it is left out of the offered list.
            File.WriteAllText(request, Newtonsoft.Json.JsonConvert.SerializeObject(new ClientPackage { ClientId = fixture.ClientId, ApplicationId = applicationId, StageId = fixture.StageId, ApplicationVersionId = versions[0].Id }));

            // The master's own command line: -C -I <request>.
            var program = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", "SELDANOR.Deploy.Soldavik.exe -C -I " + request)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true
            });
            // The offer lists the newest first (checked below), so "1" selects 2.1.0, which is why
            // version is versions[2].
            program.StandardInput.WriteLine("1"); // the first version offered
            // ReadToEnd returns only when the program closes its output, normally at exit. The
            // WaitForExit below then allows at most 120 seconds.
            var output = program.StandardOutput.ReadToEnd();
            Assert.True(program.WaitForExit(120000), output);

            Assert.Contains("1. Version 2.1.0", output);
            Assert.Contains("2. Version 2.0.0", output);
            Assert.DoesNotContain("Version 1.5.0", output);
            // Each line is trimmed to drop a trailing '\r' before matching. Single fails unless
            // exactly one "Package created: " line was printed, and the rest of that line is the
            // package path.
            var package = output.Split('\n').Select(el => el.Trim()).Single(el => el.StartsWith("Package created: ")).Substring("Package created: ".Length);
            // The outer package is named after the chosen application version's Id.
            Assert.EndsWith(version.Id + ".ipackage", package);
            using (var zip = System.IO.Compression.ZipFile.OpenRead(package))
            {
                // Separators are normalised so the checks hold whether the archive stores '\' or
                // '/'.
                var entries = zip.Entries.Select(el => el.FullName.Replace('\\', '/')).ToList();
                // Inside are the version's descriptor and the component zip at
                // <componentId>/2.1.0.zip, the name Publish gave the upload.
                Assert.Contains(version.Id + ".dpackage", entries);
                Assert.Contains(component.Id + "/2.1.0.zip", entries);
            }
        }

        [Fact]
        public void CreatesAnOfflineInstallPackageOfAVersionWithADatabase()
        {
            var applicationId = Guid.NewGuid();
            var component = WebService("offlinedb");
            // Two versions, 1.0.0 and 2.0.0, published the same way as in the previous test.
            var versions = new[] { "1.0.0", "2.0.0" }.Select(el => fixture.Publish(applicationId, new Component { Id = component.Id, Name = component.Name, Type = component.Type, SourceRelativePath = component.SourceRelativePath }, el, new Dictionary<string, string> { { "o.txt", el } })).ToList();
            // The newer version also brings a database component with a script version.
            versions[1].Components.Add(new Component { Id = Guid.NewGuid(), Name = "offlinedb-db", Type = ComponentTypes.Database, Versions = new List<ComponentVersion> { new ComponentVersion("2.0.0") } });
            fixture.SaveCatalogue();
            var request = Path.Combine(fixture.Folder, "request-db.json");
            File.WriteAllText(request, Newtonsoft.Json.JsonConvert.SerializeObject(new ClientPackage { ClientId = fixture.ClientId, ApplicationId = applicationId, StageId = fixture.StageId, ApplicationVersionId = versions[0].Id }));

            // The only newer version is taken without asking.
            var program = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", "SELDANOR.Deploy.Soldavik.exe -C -I " + request)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true
            });
            // Nothing is written to standard input: with one newer version there is no choice to
            // answer.
            var output = program.StandardOutput.ReadToEnd();
            Assert.True(program.WaitForExit(120000), output);

            Assert.Contains("Package created: ", output);
            // The package is named after versions[1], the only version newer than the client's
            // 1.0.0.
            Assert.Contains(versions[1].Id + ".ipackage", output);
        }

        [Fact]
        public void ReappliesTheConfigurationOfTheInstalledComponents()
        {
            var applicationId = Guid.NewGuid();
            var component = WebService("web");
            var installRoot = Path.Combine(fixture.Folder, "server2");
            // A first install puts Web.config under server2/web; its content is the value the
            // reapply must restore.
            var installationId = InstallApplication(applicationId, component, installRoot,
                new Dictionary<string, string> { { "index.html", "web" }, { "Web.config", "<configuration><appSettings /></configuration>" } });
            Assert.True(fixture.WaitForResult(installationId).IsSuccess, fixture.Output);
            // Inserts the InstalledApplications rows an environment holds after an install.
            RecordInstalled(applicationId, installationId, component.Id);
            var config = Path.Combine(installRoot, "web", "Web.config");
            // Overwrites the installed file so a later match can only come from the reapply.
            File.WriteAllText(config, "edited by hand");

            // The request returns no installation id, so completion is found by watching the file.
            using (var client = fixture.Master())
                client.ApplicationInstallConfig(new ApplyConfigurationRequest(MasterFixture.Admin, fixture.EnvironmentId, applicationId));

            // Polls at most 60 times × 500 ms = 30 s and stops as soon as the original content is
            // back. The assertion after it reports the final state.
            for (var i = 0; i < 60 && File.ReadAllText(config) != "<configuration><appSettings /></configuration>"; i++)
                Thread.Sleep(500);
            Assert.Equal("<configuration><appSettings /></configuration>", File.ReadAllText(config));
        }

        [Fact]
        public void AReapplyWithNothingToConfigureDoesNotHoldBackLaterInstalls()
        {
            var applicationId = Guid.NewGuid();
            var component = WebService("gone");
            // Installed into server4 and recorded as installed, like the previous test, before its
            // agent assignment is removed.
            var installationId = InstallApplication(applicationId, component, Path.Combine(fixture.Folder, "server4"), new Dictionary<string, string> { { "c.txt", "c" } });
            Assert.True(fixture.WaitForResult(installationId).IsSuccess, fixture.Output);
            RecordInstalled(applicationId, installationId, component.Id);
            // The component has left every server since: no agent has a configuration to apply.
            MasterFixture.Sql("UPDATE AgentComponents SET IsActive = 0 WHERE ComponentId = @p0", component.Id);

            using (var client = fixture.Master())
                client.ApplicationInstallConfig(new ApplyConfigurationRequest(MasterFixture.Admin, fixture.EnvironmentId, applicationId));
            // The reapply gives no result to wait for; two seconds lets the master process it
            // before the next install is queued.
            Thread.Sleep(2000);

            // The later install must still get a successful result within WaitForResult's 240 ×
            // 500 ms = 120 s.
            var next = Guid.NewGuid();
            Prepare(next, WebService("next"), Path.Combine(fixture.Folder, "server4"), new Dictionary<string, string> { { "d.txt", "d" } });
            Assert.True(fixture.WaitForResult(Queue(next)).IsSuccess, fixture.Output);
        }

        [Fact]
        public void AnInstallWaitsForTheServerItSentTheComponentTo()
        {
            var applicationId = Guid.NewGuid();
            var component = WebService("pair");
            var installRoot = Path.Combine(fixture.Folder, "server5");
            Prepare(applicationId, component, installRoot, new Dictionary<string, string> { { "p.txt", "p" } });
            // A second server of the component, after the first by IP, already holds 1.0.0 and is skipped.
            var upToDate = Guid.NewGuid();
            MasterFixture.Sql("INSERT INTO Agents (Id, Name, IP, DateCreated, IsActive, CalraliaVersion) VALUES (@p0, 'e2e-server5', '127.0.0.2', NOW(), 1, '1.0')", upToDate);
            // Its row already records 1.0.0 for this component, the version being published, with
            // the same root folder.
            MasterFixture.Sql("INSERT INTO AgentComponents (Id, AgentId, ComponentId, Version, DeployRelativePath, IsActive, DeployRootPath) VALUES (@p0, @p1, @p2, '1.0.0', 'pair', 1, @p3)", Guid.NewGuid(), upToDate, component.Id, installRoot);
            try
            {
                // The master has to handle both servers of the component in this one install.
                var installationId = Queue(applicationId);
                Assert.True(fixture.WaitForResult(installationId).IsSuccess, fixture.Output);

                // The result comes only after the first server has reported its install back.
                var logs = MasterFixture.Query("SELECT Message FROM InstallationLogs WHERE InstallationId = @p0", installationId).Select(el => (string)el[0]).ToList();
                // The log line names the fixture agent, "e2e-server", the server that received the
                // package.
                Assert.Contains("Component pair version 1.0.0 installed on server e2e-server", logs);
            }
            finally
            {
                // Deactivating both rows keeps this extra agent out of later tests that count or
                // command the active agents.
                MasterFixture.Sql("UPDATE AgentComponents SET IsActive = 0 WHERE AgentId = @p0", upToDate);
                MasterFixture.Sql("UPDATE Agents SET IsActive = 0 WHERE Id = @p0", upToDate);
            }
        }

        [Fact]
        public void ARefusedTMUpdateLeavesTheRunningInstallAlone()
        {
            // An install of the platform application: while it runs, a TM update of its environment is refused.
            var applicationId = SELDANOR.Deploy.Soldavik.Constants.HRPPlatformApplicationId;
            Prepare(applicationId, WebService("platform"), Path.Combine(fixture.Folder, "server6"), new Dictionary<string, string> { { "h.txt", "h" } });
            var installationId = Queue(applicationId);
            try
            {
                // Waits up to 300 × 100 ms = 30 s for the first log row, taken as the sign that
                // the install is under way.
                for (var i = 0; i < 300 && !MasterFixture.Query("SELECT Id FROM InstallationLogs WHERE InstallationId = @p0", installationId).Any(); i++)
                    Thread.Sleep(100);
                // REST service on PortBase + 3 = 9703.
                var refused = new WebClient().DownloadString("http://127.0.0.1:" + (MasterFixture.PortBase + 3) + "/services/SELDANOR.Deploy.Soldavik.Services.DeployMasterRestService/StartTMUpdate?environmentId="
                    + fixture.EnvironmentId + "&databaseName=tm&instanceId=" + Guid.Empty);

                // The check is only that the reply contains the text of Guid.Empty; the install
                // must still succeed afterwards.
                Assert.Contains(Guid.Empty.ToString(), refused);
                Assert.True(fixture.WaitForResult(installationId).IsSuccess, fixture.Output);
            }
            finally
            {
                // Later database jobs read the platform's last installation: this one leaves the platform's history.
                MasterFixture.Sql("UPDATE Installations SET ApplicationId = @p0 WHERE Id = @p1", Guid.NewGuid(), installationId);
            }
        }

        [Fact]
        public void ADatabaseUpdateRecordsItsDatabasesOnTheDatabaseComponent()
        {
            // The update is pinned to the platform's last completed installation.
            var applicationId = SELDANOR.Deploy.Soldavik.Constants.HRPPlatformApplicationId;
            var web = WebService("platformweb");
            // First a normal platform install, which becomes the platform's last completed
            // installation the update is pinned to.
            Prepare(applicationId, web, Path.Combine(fixture.Folder, "server7"), new Dictionary<string, string> { { "w.txt", "w" } });
            var installationId = Queue(applicationId);
            // Starts equal to installationId so the finally's IN list is valid even if the update
            // is never found.
            var updateId = installationId;
            try
            {
                Assert.True(fixture.WaitForResult(installationId).IsSuccess, fixture.Output);
                // The request lists a web component before the database one and names the database to update.
                var database = new Component { Id = Guid.NewGuid(), Name = "platformdb", Type = ComponentTypes.Database };
                // The database component exists only in Components (IsActive 0), with no agent
                // assignment; Type is stored as a short.
                MasterFixture.Sql("INSERT INTO Components (Id, Name, Type, DeployName, IsActive) VALUES (@p0, @p1, @p2, @p1, 0)", database.Id, database.Name, (short)database.Type);
                // The update records this id as the Identifier of an InstallationComponentItems
                // row, which is how it is found below.
                var companyDatabaseId = Guid.NewGuid();
                using (var client = fixture.Master())
                    client.QueueDatabaseUpdate(new ApplicationInstallRequest(MasterFixture.Admin, 0, fixture.EnvironmentId, applicationId)
                    {
                        ClientId = fixture.ClientId, UserName = "e2e", ComponentsToInstall = new List<Component> { web, database },
                        DatabasesToRun = new List<DatabasesToRun> { new DatabasesToRun { CompanyDatabaseId = companyDatabaseId, VersionToStart = "1.0.0" } }
                    });

                // The join finds the item's InstallationComponents row: column 0 is the component
                // it was recorded on, column 1 is the update's installation id.
                var item = MasterFixture.Query("SELECT c.ComponentId, c.InstallationId FROM InstallationComponentItems i JOIN InstallationComponents c ON c.Id = i.InstallationComponentId WHERE i.Identifier = @p0", companyDatabaseId).Single();
                updateId = Guid.Parse(item[1].ToString());
                // The item must sit under the database component, not under the web component
                // listed first in the request.
                Assert.Equal(database.Id, Guid.Parse(item[0].ToString()));
                // The update's result is awaited but not asserted, so the finally runs after it
                // has finished.
                fixture.WaitForResult(updateId);
            }
            finally
            {
                // Both leave the platform's history, as in ARefusedTMUpdateLeavesTheRunningInstallAlone.
                MasterFixture.Sql("UPDATE Installations SET ApplicationId = @p0 WHERE Id IN (@p1, @p2)", Guid.NewGuid(), installationId, updateId);
            }
        }

        /// <summary>
        /// Links the application, through a new InstalledApplications row, to the installation and
        /// to one component.
        /// </summary>
        private static void RecordInstalled(Guid applicationId, Guid installationId, Guid componentId)
        {
            // The application as the environment records it once installed.
            var installedApplicationId = Guid.NewGuid();
            MasterFixture.Sql("INSERT INTO InstalledApplications (Id, ApplicationId, Name, InstallationId) VALUES (@p0, @p1, 'app', @p2)", installedApplicationId, applicationId, installationId);
            MasterFixture.Sql("INSERT INTO InstalledApplicationComponents (Id, InstalledApplicationId, ComponentId) VALUES (@p0, @p1, @p2)", Guid.NewGuid(), installedApplicationId, componentId);
        }

        [Fact]
        public void ChecksASettingOnEveryAgent()
        {
            // Active agents only, which is also the filter the cleanups elsewhere rely on by
            // setting IsActive = 0.
            Func<int> agents = () => Convert.ToInt32(MasterFixture.Query("SELECT COUNT(*) FROM Agents WHERE IsActive = 1").Single()[0]);
            var before = agents();
            List<VerificationMessage> reachable, closed;
            using (var client = fixture.Master())
            {
                // PortBase + 11 = 9711 is the address given as the reachable one.
                reachable = client.CheckSetting(new VerifySettingsRequest { ConnectionData = MasterFixture.Admin, Type = ProfileSettingType.Http, Value = "http://127.0.0.1:" + (MasterFixture.PortBase + 11) + "/" });
                // Nothing is expected to listen on port 9, so every agent's check should fail.
                closed = client.CheckSetting(new VerifySettingsRequest { ConnectionData = MasterFixture.Admin, Type = ProfileSettingType.Http, Value = "http://127.0.0.1:9/" });
            }

            // One answer per active agent (other tests may add agents meanwhile).
            Assert.InRange(reachable.Count, Math.Min(before, agents()), Math.Max(before, agents()));
            // Every answer for the reachable address is Info, and every answer for the closed one
            // is Error.
            Assert.All(reachable, el => Assert.Equal(LogEntryTypes.Info, el.Type));
            Assert.All(closed, el => Assert.Equal(LogEntryTypes.Error, el.Type));
        }

        [Fact]
        public void ForwardsTheClientsCopyRequestsToTheProcessor()
        {
            // A random positive Id keeps this action's file name distinct from earlier runs' in
            // the processor folder.
            var action = new SELDANOR.Platform.Entities.CopyAction.Action
            {
                Id = new Random().Next(1, int.MaxValue), SourceClientId = fixture.ClientId, SourceEnvironmentId = fixture.EnvironmentId,
                SourceCompany = "ACME", DestinationCompany = "ACME copy", DateAdded = DateTime.Now
            };
            fixture.Catalogue.CopyRequests.Add(action);
            fixture.SaveCatalogue();

            // One GDPR poll, as the engine's timer runs it, triggered through the REST service.
            var forwarded = new WebClient().DownloadString("http://127.0.0.1:" + (MasterFixture.PortBase + 3) + "/services/SELDANOR.Deploy.Soldavik.Services.DeployMasterRestService/CheckForRequests");

            // The reply must equal the number of copy requests in the catalogue, including any
            // added by earlier tests through the same fixture.
            Assert.Equal(fixture.Catalogue.CopyRequests.Count.ToString(), forwarded);
            var queued = Newtonsoft.Json.JsonConvert.DeserializeObject<SELDANOR.Platform.Entities.CopyAction.Action>(
                File.ReadAllText(Path.Combine(fixture.Folder, "processor", "actions", action.Id + ".json")));
            Assert.Equal("ACME copy", queued.DestinationCompany);
        }

        [Fact]
        public void RelaysAPackageStreamFromTheProcessor()
        {
            // A few hundred kB: the relay must read past the 8192 bytes of the default reader quotas.
            var content = string.Concat(Enumerable.Repeat("package " + Guid.NewGuid() + "\n", 9000));
            var local = Path.Combine(fixture.Folder, "dbpackage.bacpac");
            File.WriteAllText(local, content);
            // Uploaded to a random folder so the path given to the processor is unique to this
            // run.
            var ftp = new SELDANOR.FTP.FTPClient(fixture.Catalogue.Ftp.Host, fixture.Catalogue.Ftp.Username, fixture.Catalogue.Ftp.Password);
            var folder = "e2e-" + Guid.NewGuid().ToString("N");
            ftp.CreateDirectory(folder);
            ftp.UploadFile(local, folder);
            // The Processor builds the package of a task (as the web asks it to).
            Guid taskId;
            // The processor's database service on PortBase + 14 = 9714; it returns the id of the
            // task it creates for the uploaded file.
            var processor = new ChannelFactory<IProcessorDatabaseService>(new BasicHttpBinding(), "http://127.0.0.1:" + (MasterFixture.PortBase + 14) + "/services/DatabaseService/");
            taskId = processor.CreateChannel().DownloadDatabasePackage(Guid.NewGuid(), fixture.StageId, folder + "/dbpackage.bacpac");
            processor.Close();

            // The master's streamed net.tcp endpoint on PortBase + 5 = 9705, with the same custom
            // binding ConfigureMaster gives the master.
            var factory = new ChannelFactory<SELDANOR.Deploy.Soldavik.Services.IStreamService>(StandIns.TcpStreamed(), "net.tcp://127.0.0.1:" + (MasterFixture.PortBase + 5) + "/services/SELDANOR.Deploy.Soldavik.Services.StreamService/");
            using (var reader = new StreamReader(factory.CreateChannel().GetPackageStream(taskId, "127.0.0.1")))
            {
                var relayed = reader.ReadToEnd();
                // The message reports how many characters arrived, to show where a relay stopped
                // short.
                Assert.True(content == relayed, $"{relayed.Length} of {content.Length} characters relayed");
            }
            factory.Close();
        }

        [Fact]
        public void SendsACommandToEveryAgent()
        {
            // A second agent of the environment, served by the same agent stand-in.
            var secondAgentId = Guid.NewGuid();
            MasterFixture.Sql("INSERT INTO Agents (Id, Name, IP, DateCreated, IsActive, CalraliaVersion) VALUES (@p0, 'e2e-server2', '127.0.0.1', NOW(), 1, '1.0')", secondAgentId);
            // A unique pool name picks this test's lines out of the shared commands.log.
            var pool = "e2e-pool-" + Guid.NewGuid().ToString("N");
            try
            {
                using (var client = fixture.Master())
                    client.SendCommand(fixture.EnvironmentId, "RESTART_POOL", pool);
            }
            finally
            {
                // Deactivated even if SendCommand throws, so later tests do not count this agent.
                MasterFixture.Sql("UPDATE Agents SET IsActive = 0 WHERE Id = @p0", secondAgentId);
            }

            // The agent records each command it receives: one line per agent, written before the master's call returns.
            var received = File.ReadAllLines(Path.Combine(fixture.Folder, "agent", "commands.log")).Where(el => el.EndsWith("\tRESTART_POOL\t" + Guid.Empty + "\t" + pool)).ToList();
            // Each agent id must appear on at least one matching line: one for the fixture agent
            // and one for the added agent.
            Assert.Contains(received, el => el.Contains(fixture.AgentId.ToString()));
            Assert.Contains(received, el => el.Contains(secondAgentId.ToString()));
        }

        [Fact]
        public void ShipsTheSqlScriptsTheMasterReads()
        {
            // The SQL Server-only jobs read these as the code names them (README: which script serves which job): resources of the
            // master's exe (GetDatabaseVersion from the entry assembly, the exe too) and one file beside it.
            var master = typeof(SELDANOR.Deploy.Soldavik.DeployEngine).Assembly;
            // Resource names are given with '/' or '\' exactly as the master's code uses them, so
            // both spellings are checked to resolve.
            Assert.Contains("[SERVICEURL]", SELDANOR.Common.AssemblyHelper.GetAssemblyResourceContent("Content/AddUrlToSolsaVo.sql", master));
            Assert.Contains("HasFileTable", SELDANOR.Common.AssemblyHelper.GetAssemblyResourceContent("Content\\HasFileTable.sql", master));
            Assert.Contains("PRS_GUID", SELDANOR.Common.AssemblyHelper.GetAssemblyResourceContent("Content/GetUsers.sql", master));
            Assert.Contains("Version", SELDANOR.Common.AssemblyHelper.GetAssemblyResourceContent("Content\\GetDatabaseVersion.sql", master));
            // This script is read from a Content folder beside the exe rather than from the
            // assembly.
            Assert.Contains("UsedSpace", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content", "GetUserDatabaseInfo.sql")));
        }

        [Fact]
        public void GathersTheHardwareOfTheEnvironmentsServers()
        {
            var serverId = MasterFixture.Query("INSERT INTO Servers (Name, IP) VALUES ('e2e-server', '127.0.0.1'); SELECT LAST_INSERT_ID()").Single()[0];
            MasterFixture.Sql("INSERT INTO ServerEnvironments (ServerId, EnvironmentId, DateAdded) VALUES (@p0, @p1, NOW())", serverId, fixture.EnvironmentId);
            // Counts every server of the environment, including rows left by earlier runs, since
            // each should get an answer.
            var servers = Convert.ToInt32(MasterFixture.Query("SELECT COUNT(*) FROM ServerEnvironments WHERE EnvironmentId = @p0", fixture.EnvironmentId).Single()[0]);

            // APM master-agent service on PortBase + 6 = 9706.
            var client = new SELDANOR.Deploy.SoldavikServiceCommunicator.SoldavikAPMService.MasterAgentServiceClient(new BasicHttpBinding(),
                new EndpointAddress("http://127.0.0.1:" + (MasterFixture.PortBase + 6) + "/services/SELDANOR.Deploy.Soldavik.APM.Service.MasterAgentService/"));
            // One answer per server of the environment, each from the APM agent on that server.
            Assert.Equal(servers, client.GetServerHardwares(fixture.EnvironmentId).Count);
            // Closed only after the assertion passes.
            client.Close();
        }
    }
}
