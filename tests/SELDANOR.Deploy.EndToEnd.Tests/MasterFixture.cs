using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using DeployPlatform;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using SELDANOR.Data;
using SELDANOR.Deploy.SoldavikServiceCommunicator.SoldavikService;
using SELDANOR.FTP;
using SELDANOR.Platform.Entities;
using SELDANOR.Platform.Entities.Deployment;
using Xunit;

namespace SELDANOR.Deploy.EndToEnd.Tests
{
    /// <summary>
    /// One deploy master for all tests: the console program (mono SELDANOR.Deploy.Soldavik.exe) with its own
    /// config pointed at MariaDB, the stand-ins of stubs/DeployPlatform in this process, and one environment
    /// (stage, environment, agent on 127.0.0.1) in the admin database.
    /// </summary>
    public class MasterFixture : IDisposable
    {
        public const string Provider = "server=127.0.0.1;port=3306;database=seldanor_admin;uid=seldanor;pwd=seldanor;SslMode=None;CharSet=utf8mb4;commandinterceptors=MySqlCollation.CollationInterceptor,MySqlCollation";
        public static readonly ConnectionData Admin = new ConnectionData("127.0.0.1", "seldanor_admin", "seldanor", "seldanor");

        /// <summary>Ports 97xx instead of the config's 87xx, so other tests' masters on 87xx do not collide.</summary>
        public const int PortBase = 9700;
        public const string MasterUrl = "http://127.0.0.1:9701/services/SELDANOR.Deploy.Soldavik.Services.DeployMasterService/";

        public readonly Guid ClientId = Guid.NewGuid();
        public readonly Guid StageId = Guid.NewGuid();
        public readonly Guid EnvironmentId = Guid.NewGuid();
        public readonly Guid AgentId = Guid.NewGuid();
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "seldanor-e2e", Guid.NewGuid().ToString("N"));
        public readonly Catalogue Catalogue;
        private readonly StandIns standIns;
        private readonly Process master;
        private readonly Process smtp;

        /// <summary>Maildir of the SMTP sink the master's install e-mails go to (127.0.0.1:9725).</summary>
        public string Mail => Path.Combine(Folder, "mail");
        private readonly StringBuilder output = new StringBuilder();

        public MasterFixture()
        {
            Directory.CreateDirectory(Folder);
            Catalogue = new Catalogue
            {
                Ftp = new FTPServer { Host = "ftp://127.0.0.1:2121", Username = "seldanorftp", Password = "seldanor" },
                Clients = { new CatalogueClient { Id = ClientId, Name = "E2E client", Contacts = { { SELDANOR.Deploy.Soldavik.Constants.InstallNotificationContactTypeId, "client@localhost" } } } }
            };
            SaveCatalogue();

            // The environment of an earlier run is taken again: a running master keeps the Environments rows it read
            // share-locked (SERIALIZABLE reads of MySql.Data), which holds inserts back.
            var environment = Query("SELECT Id, StageId FROM Environments WHERE Name = 'E2E'").FirstOrDefault();
            if (environment != null)
            {
                EnvironmentId = Guid.Parse(environment[0].ToString());
                StageId = Guid.Parse(environment[1].ToString());
            }
            else
            {
                Sql("INSERT INTO Stages (Id, Name, `Order`, Branch) VALUES (@p0, 'Test', 1, 'main')", StageId);
                Sql("INSERT INTO Environments (Id, Name, StageId, `Database`, NeedsSync, IsSSSEnabled) VALUES (@p0, 'E2E', @p1, 'seldanor_admin', 0, 1)", EnvironmentId, StageId);
            }
            // The environment's own database is this admin database (the environment instance names it).
            if (Convert.ToInt64(Query("SELECT COUNT(*) FROM EnvironmentInstances WHERE EnvironmentId = @p0", EnvironmentId).Single()[0]) == 0)
            {
                var sqlInstanceId = Query("INSERT INTO SQLInstances (Name, Username, Password, AuthenticationType) VALUES ('127.0.0.1', 'seldanor', 'seldanor', 0); SELECT LAST_INSERT_ID()").Single()[0];
                Sql("INSERT INTO EnvironmentInstances (Id, EnvironmentId, SQLInstanceId, IsPrimary) VALUES (@p0, @p1, @p2, 1)", Guid.NewGuid(), EnvironmentId, sqlInstanceId);
            }
            // An earlier run that ended without its cleanup leaves its agent behind.
            Sql("UPDATE AgentComponents SET IsActive = 0 WHERE AgentId IN (SELECT Id FROM Agents WHERE Name = 'e2e-server')");
            Sql("UPDATE Agents SET IsActive = 0 WHERE Name = 'e2e-server'");
            Sql("INSERT INTO Agents (Id, Name, IP, DateCreated, IsActive, CalraliaVersion) VALUES (@p0, 'e2e-server', '127.0.0.1', NOW(), 1, '1.0')", AgentId);

            var bin = AppDomain.CurrentDomain.BaseDirectory;
            ConfigureMaster(Path.Combine(bin, "SELDANOR.Deploy.Soldavik.exe.config"));
            // What the admin bootstrap (SetAdminConnectionData, whose last step asks SQL Server for its IP) leaves behind.
            File.WriteAllText(Path.Combine(bin, "data.config"), JsonConvert.SerializeObject(new ConfigurationData
            {
                ConnectionData = Admin, LogConnectionData = Admin, ClientId = ClientId, ClientName = "E2E client",
                EnvironmentId = EnvironmentId, HasPlatform = true, SSSIntervalMinutes = 30, SQLServerIP = "127.0.0.1"
            }));

            standIns = StandIns.Start(Folder, MasterUrl, PortBase);
            smtp = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + (PortBase + 25) + " -c aiosmtpd.handlers.Mailbox " + Mail) { UseShellExecute = false });
            master = Process.Start(new ProcessStartInfo("mono", "SELDANOR.Deploy.Soldavik.exe")
            {
                WorkingDirectory = bin, UseShellExecute = false,
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            });
            var started = new ManualResetEventSlim();
            master.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); if (e.Data != null && e.Data.StartsWith("Press q to exit")) started.Set(); };
            master.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            master.BeginOutputReadLine();
            master.BeginErrorReadLine();
            Assert.True(started.Wait(TimeSpan.FromMinutes(2)) , Output);
        }

        public string Output { get { lock (output) return output.ToString(); } }

        /// <summary>
        /// The master's App.config (already on MariaDB) with install e-mails on, its own ports and its net.tcp service endpoint as a custom
        /// binding, as its net.tcp clients are (009 App.config, StandIns.TcpStreamed).
        /// </summary>
        private static void ConfigureMaster(string file)
        {
            var doc = XDocument.Load(file);
            doc.Descendants("add").Single(el => (string)el.Attribute("key") == "APP:IsEmailEnabled").SetAttributeValue("value", "true");
            foreach (var endpoint in doc.Descendants("endpoint").Where(el => (string)el.Attribute("binding") == "netTcpBinding"))
            {
                endpoint.SetAttributeValue("binding", "customBinding");
                // Mono finds no scheme on a config custom binding: the service endpoint takes its base address as its own address.
                endpoint.SetAttributeValue("address", endpoint.Parent.Element("host").Element("baseAddresses").Element("add").Attribute("baseAddress").Value);
            }
            // Every address and port of the master and of its clients moves from 87xx to 97xx.
            File.WriteAllText(file, System.Text.RegularExpressions.Regex.Replace(doc.ToString(), "(?<=[:\"])87(\\d\\d)(?=[/\"])", "97$1"));
        }

        public void SaveCatalogue()
        {
            File.WriteAllText(Path.Combine(Folder, "catalogue.json"), JsonConvert.SerializeObject(Catalogue));
        }

        public DeployMasterServiceClient Master()
        {
            return new DeployMasterServiceClient(new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue, SendTimeout = TimeSpan.FromMinutes(5) }, new EndpointAddress(MasterUrl));
        }

        /// <summary>A component of the environment, assigned to the agent with its install folder.</summary>
        public void AddComponent(Guid componentId, string name, ComponentTypes type, string deployRootPath, string deployRelativePath)
        {
            Sql("INSERT INTO Components (Id, Name, Type, DeployName, DeployRelativePath, IsActive) VALUES (@p0, @p1, @p2, @p1, @p3, 1)", componentId, name, (short)type, deployRelativePath);
            Sql("INSERT INTO AgentComponents (Id, AgentId, ComponentId, DeployRelativePath, IsActive, DeployRootPath) VALUES (@p0, @p1, @p2, @p3, 1, @p4)", Guid.NewGuid(), AgentId, componentId, deployRelativePath, deployRootPath);
        }

        /// <summary>Builds a component package, uploads it to the FTP server and publishes it on the platform as a new application version.</summary>
        public CatalogueVersion Publish(Guid applicationId, Component component, string version, Dictionary<string, string> files)
        {
            var local = Path.Combine(Folder, "packages", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(local);
            var package = Path.Combine(local, version + ".zip");
            using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
                foreach (var file in files)
                    using (var writer = new StreamWriter(zip.CreateEntry(file.Key).Open()))
                        writer.Write(file.Value);

            var ftp = new FTPClient(Catalogue.Ftp.Host, Catalogue.Ftp.Username, Catalogue.Ftp.Password);
            ftp.CreateDirectory(component.SourceRelativePath);
            ftp.CreateDirectory(component.SourceRelativePath + "/main");
            ftp.UploadFile(package, component.SourceRelativePath + "/main");

            component.Versions = new List<ComponentVersion> { new ComponentVersion(version) };
            var published = new CatalogueVersion
            {
                Id = Catalogue.Versions.Select(el => el.Id).DefaultIfEmpty((int)(DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond % 1000000000)).Max() + 1,
                ApplicationId = applicationId, Name = version, StageId = StageId, Stage = "Test", Branch = "main",
                Components = { component }
            };
            Catalogue.Versions.Add(published);
            SaveCatalogue();
            return published;
        }

        public InstallResult WaitForResult(Guid installationId)
        {
            for (var i = 0; i < 240; i++)
            {
                using (var client = Master())
                {
                    var result = client.GetApplicationInstallResult(installationId);
                    if (result != null)
                        return result;
                }
                Thread.Sleep(500);
            }
            throw new TimeoutException("No install result. Master output:\n" + Output);
        }

        public static void Sql(string sql, params object[] args)
        {
            Clean(() => QueryHere(sql, args));
        }

        /// <summary>
        /// Runs on a fresh thread: threads that opened Mono WCF channels carry an ambient transaction scope
        /// (StandIns.TcpStreamed), which MySql.Data would enlist these statements in.
        /// </summary>
        private static T Clean<T>(Func<T> work)
        {
            T result = default(T);
            Exception error = null;
            var thread = new Thread(() => { try { result = work(); } catch (Exception ex) { error = ex; } });
            thread.Start();
            thread.Join();
            if (error != null)
                throw new InvalidOperationException(error.Message, error);
            return result;
        }

        public static List<object[]> Query(string sql, params object[] args)
        {
            return Clean(() => QueryHere(sql, args));
        }

        private static List<object[]> QueryHere(string sql, object[] args)
        {
            using (var connection = new MySqlConnection(Provider))
            using (var command = new MySqlCommand(sql, connection))
            {
                for (var i = 0; i < args.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, args[i] is Guid ? args[i].ToString() : args[i]);
                connection.Open();
                var rows = new List<object[]>();
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                return rows;
            }
        }

        public void Dispose()
        {
            try
            {
                master.StandardInput.WriteLine("q");
                if (!master.WaitForExit(10000))
                    master.Kill();
            }
            finally
            {
                if (!smtp.HasExited)
                    smtp.Kill();
                standIns.Dispose();
                // The stand-in agent is gone: its agent and components leave the environment.
                Sql("UPDATE AgentComponents SET IsActive = 0 WHERE AgentId = @p0", AgentId);
                Sql("UPDATE Components SET IsActive = 0 WHERE Id IN (SELECT ComponentId FROM AgentComponents WHERE AgentId = @p0)", AgentId);
                Sql("UPDATE Agents SET IsActive = 0 WHERE Id = @p0", AgentId);
                Directory.Delete(Folder, true);
            }
        }
    }

    [CollectionDefinition("master")]
    public class MasterCollection : ICollectionFixture<MasterFixture>
    {
    }
}
