/*
 * Sets up one running deploy master for the whole "master" collection and tears it down again. The
 * constructor works in a fixed order: a HubServer on a free port with the central video files,
 * rows in the admin database, the platform catalogue, a rewritten
 * SELDANOR.Deploy.Soldavik.exe.config saved in place in the bin folder, the DeployPlatform hosts
 * on the ports that config now names, data.config, and finally the mono process, counted as ready
 * once it calls ClientOperationsHub with ClientId. Dispose deletes the seeded video rows, stops
 * the master, then the servers, then the temp folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using SELDANOR.Deploy.Hubs.Stub;
using Xunit;

namespace SELDANOR.Deploy.Hubs.Tests
{
    /// <summary>
    /// Starts the hub stand-in, seeds the admin database (MariaDB, tests/servers/mariadb.sh) with one environment whose
    /// profile names the video folders, writes the master's config and data.config beside SELDANOR.Deploy.Soldavik.exe
    /// and starts the master as the console program (mono, MONO_IOMAP=all), until its tasks engine joins the hub.
    /// </summary>
    public class MasterFixture : IDisposable
    {
        /// <summary>
        /// Used by Query and also written into the AdminEntities connection string, so the tests
        /// and the master read the same database.
        /// </summary>
        public const string Db = "server=127.0.0.1;port=3306;database=seldanor_admin;uid=seldanor;pwd=seldanor;SslMode=None;CharSet=utf8mb4;commandinterceptors=MySqlCollation.CollationInterceptor,MySqlCollation";
        /// <summary>
        /// A fresh folder per fixture, holding central, platform, work, videos and thumbs; Dispose
        /// deletes it.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "hubs-" + Guid.NewGuid().ToString("N"));
        public readonly string BinDir = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// ClientId goes into data.config and is what the master announces on ClientOperationsHub;
        /// ApplicationId and VideoId appear in the database, the catalogue and videos.json alike.
        /// </summary>
        public readonly Guid ClientId = Guid.NewGuid(), ApplicationId = Guid.NewGuid(), VideoId = Guid.NewGuid();
        /// <summary>Sorts first: VideoEngine takes the environments in key order, and an environment that fails ends that pass (the next is 24 h later).</summary>
        public readonly Guid EnvironmentId = Guid.Parse("00000000" + Guid.NewGuid().ToString().Substring(8));
        /// <summary>
        /// Taken from the rewritten config, so it carries the port the master was moved to.
        /// </summary>
        public readonly string MasterServiceUrl;
        public readonly HubServer Hubs;
        /// <summary>
        /// Shared by the Stages and Environments rows of Seed and by the version in catalogue.json.
        /// </summary>
        private readonly Guid stageId = Guid.NewGuid();
        private readonly IDisposable platform;
        private readonly Process master;
        /// <summary>
        /// Written by the process's output handlers on other threads, so every access takes its
        /// lock.
        /// </summary>
        private readonly StringBuilder output = new StringBuilder();

        public MasterFixture()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "central"));
            var hubUrl = "http://127.0.0.1:" + FreePort() + "/";
            Hubs = new HubServer(Path.Combine(Dir, "central"), hubUrl);
            WriteCentralVideo();
            Seed();
            // The Deploy web platform stand-in (stubs/DeployPlatform) publishes one version of the application on the stage.
            var portBase = FreePortBase();
            Directory.CreateDirectory(Path.Combine(Dir, "platform"));
            // One version of ApplicationId on stageId, with the same stage name and branch as the
            // Stages row from Seed.
            File.WriteAllText(Path.Combine(Dir, "platform", "catalogue.json"), JsonConvert.SerializeObject(new
            {
                Versions = new[] { new { Id = 1, ApplicationId, Name = "1.0.0", StageId = stageId, Stage = "hubs", Branch = "main", Components = new object[0] } }
            }));

            // Edited and saved back to the same file, so the bin folder keeps the rewritten config
            // after the run.
            var config = XDocument.Load(Path.Combine(BinDir, "SELDANOR.Deploy.Soldavik.exe.config"));
            var hub = new Uri(hubUrl);
            Set(config, "APP:workfolder", Path.Combine(Dir, "work"));
            Set(config, "WEB:Host", hub.Host);
            Set(config, "WEB:Port", hub.Port.ToString());
            // The video API lives under api/ of the hub URL, the tasks engine at its root.
            Set(config, "APP:WebServiceUrl", hubUrl + "api/");
            Set(config, "TASKS:ServiceUrl", hubUrl);
            Set(config, "Tutorial:EnableVideoSync", "true");
            // One-minute discovery is what the scheduled-installation test's 70 s lead time relies
            // on.
            Set(config, "Scheduler:DiscoverMinutes", "1");
            Set(config, "APP:StartInstall", "false");
            Set(config, "APP:StartApplyConfiguration", "false");
            Set(config, "APP:ConnectionStringTemplate", "metadata=res://*/AdminModel.csdl|res://*/AdminModel.ssdl|res://*/AdminModel.msl;provider=MySql.Data.MySqlClient;provider connection string=\"server=[INSTANCE];port=3306;database=[DATABASE];uid=[USERNAME];pwd=[PASSWORD];SslMode=None;CharSet=utf8mb4;commandinterceptors=MySqlCollation.CollationInterceptor,MySqlCollation\"");
            // First throws if the config has no AdminEntities connection string.
            var admin = config.Root.Element("connectionStrings").Elements("add").First(e => (string)e.Attribute("name") == "AdminEntities");
            admin.SetAttributeValue("connectionString", "metadata=res://*/AdminModel.csdl|res://*/AdminModel.ssdl|res://*/AdminModel.msl;provider=MySql.Data.MySqlClient;provider connection string=\"" + Db + "\"");
            var providers = config.Root.Element("entityFramework").Element("providers");
            // Added only when missing, so an already rewritten config does not get a second entry;
            // system.data below is handled the same way.
            if (!providers.Elements().Any(e => (string)e.Attribute("invariantName") == "MySql.Data.MySqlClient"))
                providers.Add(new XElement("provider", new XAttribute("invariantName", "MySql.Data.MySqlClient"), new XAttribute("type", "MySql.Data.MySqlClient.MySqlProviderServices, MySql.Data.Entity.EF6")));
            if (config.Root.Element("system.data") == null)
                config.Root.Add(new XElement("system.data", new XElement("DbProviderFactories",
                    new XElement("remove", new XAttribute("invariant", "MySql.Data.MySqlClient")),
                    new XElement("add", new XAttribute("name", "MySQL Data Provider"), new XAttribute("invariant", "MySql.Data.MySqlClient"), new XAttribute("description", "MySQL"), new XAttribute("type", "MySql.Data.MySqlClient.MySqlClientFactory, MySql.Data")))));
            // Own free ports for the master's services, so a master started by hand does not collide.
            foreach (var address in config.Descendants("add").Where(e => e.Attribute("baseAddress") != null))
                address.SetAttributeValue("baseAddress", Regex.Replace((string)address.Attribute("baseAddress"), @"127\.0\.0\.1:\d+", "127.0.0.1:" + FreePort()));
            // The master's clients and agent-relative addresses go to the platform stand-in's ports.
            foreach (var attribute in config.Descendants().Attributes().Where(a => (a.Name == "address" || a.Name == "value") && Regex.IsMatch(a.Value, @":87\d\d/")))
                attribute.Value = Regex.Replace(attribute.Value, @":87(\d\d)/", m => ":" + (portBase + int.Parse(m.Groups[1].Value)) + "/");
            // Read after the port rewrite, so it is the moved address; tests build their
            // DeployMasterServiceClient on it.
            MasterServiceUrl = config.Descendants("add").Select(e => (string)e.Attribute("baseAddress")).First(a => a != null && a.Contains("DeployMasterService"));
            config.Save(Path.Combine(BinDir, "SELDANOR.Deploy.Soldavik.exe.config"));
            // Started only now because it needs MasterServiceUrl, and given portBase so it listens
            // where the rewritten 87dd addresses point, e.g. :8712/ becomes portBase + 12.
            platform = DeployPlatform.StandIns.Start(Path.Combine(Dir, "platform"), MasterServiceUrl, portBase);

            // Written beside the exe; ClientId and EnvironmentId here must match the seeded rows
            // and the hub check below.
            File.WriteAllText(Path.Combine(BinDir, "data.config"), JsonConvert.SerializeObject(new
            {
                ConnectionData = new { Instance = "127.0.0.1", Database = "seldanor_admin", Username = "seldanor", Password = "seldanor" },
                ClientId, ClientName = "hubs", Sync = false, HasPlatform = true, SSSIntervalMinutes = 30, SQLServerIP = "127.0.0.1", EnvironmentId
            }));

            var start = new ProcessStartInfo("mono", "--debug SELDANOR.Deploy.Soldavik.exe")
            {
                WorkingDirectory = BinDir, UseShellExecute = false,
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            // Lets Mono resolve Windows-style paths, such as backslashes and mismatched letter
            // case.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            master = Process.Start(start);
            // Handlers are attached before BeginOutputReadLine, so no early line is missed; the
            // final null Data adds an empty line.
            master.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            master.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            master.BeginOutputReadLine();
            master.BeginErrorReadLine();
            // The constructor fails here, with the output so far, if the master has not joined
            // within 90 s.
            WaitFor(() => HubServer.Received.Any(c => c.Hub == "ClientOperationsHub" && (string)c.Arguments[0] == ClientId.ToString()), 90, "the master's tasks engine joining the hub");
        }

        public string Output { get { lock (output) return output.ToString(); } }

        public void WaitFor(Func<bool> condition, int seconds, string what)
        {
            // Checks every 250 ms, at most seconds * 4 times, leaving early once the condition
            // holds; 60 gives up to 240 checks, about a minute.
            for (int i = 0; i < seconds * 4 && !condition(); i++) Thread.Sleep(250);
            // Evaluates the condition once more, so one that turned true after the last check
            // still passes.
            Assert.True(condition(), "Timed out waiting for " + what + ". Master output:\n" + Output);
        }

        public object Query(string sql, params object[] args)
        {
            // AutoEnlist=false: Mono's WCF hosts can leave an ambient transaction on the opening thread (stubs/DeployPlatform StandIns.TcpStreamed).
            using (var connection = new MySqlConnection(Db + ";AutoEnlist=false"))
            {
                connection.Open();
                var command = new MySqlCommand(sql, connection);
                for (int i = 0; i < args.Length; i++) command.Parameters.AddWithValue("@p" + i, args[i]);
                return command.ExecuteScalar();
            }
        }

        private void WriteCentralVideo()
        {
            // The contents carry VideoId so the sync test can tell this run's files from a stale
            // copy.
            File.WriteAllBytes(Path.Combine(Dir, "central", "intro.mp4"), Encoding.ASCII.GetBytes("video bytes " + VideoId));
            File.WriteAllBytes(Path.Combine(Dir, "central", "intro.png"), Encoding.ASCII.GetBytes("thumb bytes " + VideoId));
            // One active video of ApplicationId with a single ro localization, whose title the
            // sync test reads back.
            File.WriteAllText(Path.Combine(Dir, "central", "videos.json"), JsonConvert.SerializeObject(new[] { new
            {
                Id = VideoId, ApplicationId, Title = "Intro", ShortDescription = "s", Description = "d", ActionName = "Open",
                ActionUrl = "/", Source = @"C:\media\intro.mp4", Thumbnail = @"C:\media\intro.png", UploadDate = DateTime.Today,
                AccentColor = "#123456", ApplicationName = "Hubs app", IsActive = true,
                VideoLocalization = new[] { new { Id = Guid.NewGuid(), Title = "Introducere", LanguageISO = "ro", ShortDescription = "s", Description = "d", ActionName = "Deschide" } }
            } }));
        }

        private void Seed()
        {
            Query("INSERT INTO Stages (Id, Name, `Order`, Branch) VALUES (@p0, 'hubs', 0, 'main')", stageId.ToString());
            // Two statements in one command; the scalar is the new auto-increment id from SELECT
            // LAST_INSERT_ID(), used for the EnvironmentInstances row.
            var instanceId = Convert.ToInt32(Query("INSERT INTO SQLInstances (Name, Username, Password, AuthenticationType) VALUES ('127.0.0.1', 'seldanor', 'seldanor', 0); SELECT LAST_INSERT_ID()"));
            Query("INSERT INTO Environments (Id, Name, StageId, `Database`, IsSSSEnabled) VALUES (@p0, 'hubs', @p1, 'seldanor_admin', 0)", EnvironmentId.ToString(), stageId.ToString());
            Query("INSERT INTO EnvironmentInstances (Id, EnvironmentId, SQLInstanceId, IsPrimary) VALUES (@p0, @p1, @p2, 1)", Guid.NewGuid().ToString(), EnvironmentId.ToString(), instanceId);
            Query("INSERT INTO Applications (Id, Name, IsDeleted, DateCreated, IsActive, HasRoles, HasCustomAccessData, `Order`, UseDBManagementSystem, UseSubdomains, FullName, Color) " +
                  "VALUES (@p0, 'hubs', 0, NOW(), 1, 0, 0, 0, 0, 0, 'Hubs app', '#123456')", ApplicationId.ToString());
            // Reuses the first profile without a master profile; with no row Query returns null,
            // Convert.ToString gives "" and a default profile is created, the assignment inside
            // the call setting profileId for the loop.
            var profileId = Convert.ToString(Query("SELECT Id FROM Profiles WHERE MasterProfileId IS NULL LIMIT 1"));
            if (profileId == "")
                Query("INSERT INTO Profiles (Id, Name, IsDefault) VALUES (@p0, 'base', 1)", profileId = Guid.NewGuid().ToString());
            // Delete then insert, so each setting has one row for this profile, pointing into Dir
            // with a trailing slash, e.g. Dir/videos/.
            foreach (var setting in new[] { "SELDANOR.Tutorial.VideoFolderPath", "SELDANOR.Tutorial.ThumbFolderPath" })
            {
                Query("DELETE FROM ProfileSettings WHERE ProfileId = @p0 AND Name = @p1", profileId, setting);
                Query("INSERT INTO ProfileSettings (Id, ProfileId, Name, Value, IsClientSpecific, IsRequired, IsPublic) VALUES (@p0, @p1, @p2, @p3, 1, 0, 1)",
                    Guid.NewGuid().ToString(), profileId, setting, Path.Combine(Dir, setting.EndsWith("VideoFolderPath") ? "videos" : "thumbs") + "/");
            }
        }

        /// <summary>
        /// Sets an appSettings value, adding the key first when the config lacks it.
        /// </summary>
        private static void Set(XDocument config, string key, string value)
        {
            var settings = config.Root.Element("appSettings");
            var add = settings.Elements("add").FirstOrDefault(e => (string)e.Attribute("key") == key);
            if (add == null) settings.Add(add = new XElement("add", new XAttribute("key", key)));
            add.SetAttributeValue("value", value);
        }

        /// <summary>A base whose ports +11 to +16 are free.</summary>
        private static int FreePortBase()
        {
            // Retries with a new base until all six ports bind; there is no retry limit.
            while (true)
            {
                // Subtracting 11 makes base + 11 the port FreePort just found free, e.g. 40011
                // gives base 40000 and checks 40011 to 40016.
                var portBase = FreePort() - 11;
                try
                {
                    // A port already taken makes Start throw SocketException, caught below, and
                    // the loop draws a new base.
                    foreach (var port in Enumerable.Range(portBase + 11, 6))
                    {
                        var listener = new TcpListener(IPAddress.Loopback, port);
                        listener.Start();
                        listener.Stop();
                    }
                    return portBase;
                }
                catch (SocketException) { }
            }
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port; the listener is stopped so the caller can
            // bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // A later run's sync deletes this video. Before the platform stand-in closes: closing completes the
            // transaction scope its hosts left on this thread, and MySql.Data then refuses to open.
            Query("DELETE FROM VideoLocalizations WHERE VideoId = @p0", VideoId.ToString());
            Query("DELETE FROM Videos WHERE Id = @p0", VideoId.ToString());
            try
            {
                // "q" ends the console loop, and after 2 s the process is killed;
                // InvalidOperationException covers a process that has already exited.
                master.StandardInput.WriteLine("q");
                if (!master.WaitForExit(2000)) master.Kill();
            }
            catch (InvalidOperationException) { }
            // The servers are stopped only after the master, and the folder is removed last, once
            // nothing writes into it.
            Hubs.Dispose();
            platform.Dispose();
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// Binds the "master" collection name to a single MasterFixture shared by all its test classes.
    /// </summary>
    [CollectionDefinition("master")]
    public class MasterCollection : ICollectionFixture<MasterFixture> { }
}
