/*
 * Tests the other shared libraries: zip archiving, logging and error responses, SMTP mail, the
 * Messager events and the JSON, XML and binary serializers. The logging tests change process-wide
 * state (log4net configuration, Console.Out, thread context properties) and put it back in finally
 * blocks. The mail test starts a Python aiosmtpd sink on a free loopback port and reads the
 * message it stores in a mailbox folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using Ionic.Zip;
using SELDANOR.Compression;
using SELDANOR.Logger;
using SELDANOR.Mailer;
using SELDANOR.Serialization;
using Xunit;

namespace SELDANOR.Common.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void Archiver_zips_relative_folder_with_trailing_separator_and_unzips_over_existing_files()
        {
            using (var tmp = new TempFolder())
            {
                tmp.Write("src/a.txt", "A");
                tmp.Write("src/sub/b.txt", "B");
                tmp.Write("src/sub/inner/c.txt", "C");
                var zip = Path.Combine(tmp.Path, "out.zip");
                // The source folder is given as a relative path ending in "/"; the entry names
                // must come out right from both of these forms.
                var relative = MakeRelative(Path.Combine(tmp.Path, "src")) + "/";

                // Exclusions are backslash paths relative to the archived folder, so c.txt stays
                // out of the archive.
                Archiver.CreateArchive(relative, zip, new List<string> { @"sub\inner\c.txt" });

                using (var archive = ZipFile.Read(zip))
                {
                    // Only file entries are compared; their names use '/' and are relative to src.
                    Assert.Equal(new[] { "a.txt", "sub/b.txt" }, archive.Entries.Where(e => !e.IsDirectory).Select(e => e.FileName).OrderBy(n => n));
                }

                var target = Path.Combine(tmp.Path, "unzipped");
                Archiver.ExtractArchive(zip, target);
                // Extracting the same archive a second time must overwrite the files already in
                // the target without failing.
                Archiver.ExtractArchive(zip, target);
                Assert.Equal("B", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
            }
        }

        [Fact]
        public void Log_writes_to_file_and_console_and_errors_become_responses()
        {
            using (var tmp = new TempFolder())
            {
                var logFile = Path.Combine(tmp.Path, "log.txt");
                // The configuration is the log4net XML itself: a file appender with a
                // level-and-message layout, and a DEBUG root level so debug entries are kept.
                Log.Configure("<log4net><appender name='F' type='log4net.Appender.FileAppender'><file value='" + logFile + "' />" +
                    "<layout type='log4net.Layout.PatternLayout'><conversionPattern value='%level %message%newline' /></layout></appender>" +
                    "<root><level value='DEBUG' /><appender-ref ref='F' /></root></log4net>");
                var console = new StringWriter();
                var previous = Console.Out;
                // Console output is captured by swapping Console.Out, which is restored in finally
                // because the whole process shares it.
                Console.SetOut(console);
                try
                {
                    Log.OutputToConsole = true;
                    Log.Info("Installed {0}", "pkg");
                    // InfoSerialized fills the placeholder with the object written as JSON, here
                    // {"Id":1}.
                    Log.InfoSerialized("Data {0}", new { Id = 1 });
                }
                finally
                {
                    Log.OutputToConsole = false;
                    Console.SetOut(previous);
                }

                // The error processor logs the handled exception at DEBUG and carries its code and
                // message in the response.
                var response = new ErrorProcessor().ProcessError<int>(new HandledException("Invalid license", 123));
                // Shutting the repository down closes the file appender, so the log file is
                // complete before it is read.
                log4net.LogManager.ShutdownRepository(typeof(Log).Assembly);

                var text = File.ReadAllText(logFile);
                Assert.Contains("INFO Installed pkg", text);
                Assert.Contains("DEBUG Invalid license", text);
                // The console lines carry only the message, without the level prefix that the file
                // layout adds.
                Assert.Equal(new[] { "Installed pkg", "Data {\"Id\":1}" }, console.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
                Assert.Equal(123, response.Exception.Code);
                Assert.Equal("Invalid license", response.Exception.Message);
            }
        }

        [Fact]
        public void Log_data_property_takes_a_key_that_is_no_xml_name()
        {
            Log.InitializeDataProperty("data");
            try
            {
                Log.SetDataProperty("build number", "7");
                // The data property holds XML, and a key with a space is stored as an encoded
                // element name in which the space becomes _x0020_.
                Assert.Contains("<build_x0020_number>7</build_x0020_number>", (string)log4net.LogicalThreadContext.Properties["data"]);
            }
            finally
            {
                // The property is cleared and uninitialized so that later code on this logical
                // thread does not inherit it.
                Log.ClearDataProperties();
                Log.InitializeDataProperty(null);
            }
        }

        [Fact]
        public void Log_type_aliases_keep_original_names()
        {
            // Names cross WCF/SignalR and PackageDownloader maps them to InstallLogTypes by name.
            Assert.Equal("Info", Enum.GetName(typeof(LogEntryTypes), LogEntryTypes.Normal));
            // These values print under the names Default and HandledException share with other
            // members: None and Error.
            Assert.Equal("None", LogEntryTypes.Default.ToString());
            Assert.Equal("Error", LogEntryTypes.HandledException.ToString());
            Assert.Equal("Error", LogType.ERR.ToString());
        }

        [Fact]
        public void EmailSender_sends_through_smtp()
        {
            using (var tmp = new TempFolder())
            {
                // The sink needs a port that is unused on this host, picked at run time.
                var port = FreePort();
                var mailbox = Path.Combine(tmp.Path, "mail");
                // aiosmtpd with the Mailbox handler stores each received message as a file under
                // mailbox/new.
                var sink = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + port + " -c aiosmtpd.handlers.Mailbox " + mailbox) { UseShellExecute = false });
                try
                {
                    // Sending is held back until the sink accepts connections.
                    WaitForPort(port, sink);
                    var attachment = tmp.Write("report.txt", "report");
                    // CC is set together with UseBCC, so the second address is sent as a blind
                    // copy.
                    new EmailSender(new SmtpConfiguration { From = "deploy@example.com", To = "ops@example.com", CC = "boss@example.com", UseBCC = true, Subject = "Deploy done", Host = "127.0.0.1", Port = port })
                        .Send("All good", false, new List<string> { attachment });

                    var message = File.ReadAllText(Directory.GetFiles(Path.Combine(mailbox, "new")).Single());
                    Assert.Contains("Subject: Deploy done", message);
                    Assert.Contains("To: ops@example.com", message);
                    // The BCC address is only in the envelope (the sink's X-RcptTo), never in a header.
                    Assert.Contains("X-RcptTo: ops@example.com, boss@example.com", message);
                    Assert.DoesNotContain("Cc:", message);
                    Assert.Contains("report.txt", message);
                }
                finally
                {
                    // The sink runs until it is killed, and WaitForExit keeps it from outliving
                    // the test.
                    sink.Kill();
                    sink.WaitForExit();
                }
            }
        }

        [Fact]
        public void Messager_raises_messages_and_exceptions()
        {
            var received = new List<Messager.Message>();
            var messager = new Messager.Messager();
            messager.Message += (source, message) => received.Add(message);

            messager.SendMessage("step done");
            // A whitespace-only message raises no event, so only two events arrive.
            messager.SendMessage(" ");
            messager.SendException(new Exception("outer", new Exception("inner")));

            Assert.Equal(2, received.Count);
            Assert.Equal(LogType.Info, received[0].LogType);
            Assert.Equal(LogType.Error, received[1].LogType);
            // The error message includes the inner exception's text.
            Assert.Contains("inner", received[1].LogMessage);
        }

        [Fact]
        public void Serializer_round_trips_json_xml_and_binary()
        {
            var item = new Item { Name = "pkg", Kind = SerializationFormats.Xml };

            var json = (string)Serializer.Json.Serialize(item);
            // JSON writes the enum by its name, not by its number.
            Assert.Contains("\"Kind\":\"Xml\"", json);
            Assert.Equal("pkg", ((Item)Serializer.Json.Deserialize(typeof(Item), json)).Name);

            var xml = Serializer.Xml.Serialize(item);
            Assert.Equal(SerializationFormats.Xml, ((Item)Serializer.Xml.Deserialize(typeof(Item), xml)).Kind);

            // The binary form round-trips HandledException together with its Code.
            var bytes = Serializer.Binary.Serialize(new HandledException("Invalid license", 124));
            var back = (HandledException)Serializer.Binary.Deserialize(typeof(HandledException), bytes);
            Assert.Equal(124, back.Code);
            Assert.Equal("Invalid license", back.Message);
        }

        /// <summary>
        /// DataContract serves the JSON and XML serializers, and Serializable marks the type for
        /// binary formatting.
        /// </summary>
        [DataContract, Serializable]
        public class Item
        {
            [DataMember] public string Name { get; set; }
            [DataMember] public SerializationFormats Kind { get; set; }
        }

        private static string MakeRelative(string path)
        {
            var current = Directory.GetCurrentDirectory().TrimEnd('/');
            // Climbs to the root with one ".." for each segment of the current directory, then
            // appends the absolute path: from /home/u, /tmp/x/src becomes ../../tmp/x/src. Skip(1)
            // drops the empty segment before the leading '/'.
            return string.Join("/", current.Split('/').Skip(1).Select(_ => "..")) + path;
        }

        private static int FreePort()
        {
            // Port 0 lets the system assign a free port, which is read back and then released so
            // the sink can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void WaitForPort(int port, Process sink)
        {
            // Polls every 100 ms until a connection succeeds; if the sink process exits first, it
            // never started listening.
            while (!sink.HasExited)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) return;
                }
                catch (SocketException)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("SMTP sink exited: is python3-aiosmtpd installed?");
        }
    }
}
