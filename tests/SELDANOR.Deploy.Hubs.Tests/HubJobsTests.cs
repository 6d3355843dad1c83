/*
 * Drives four jobs of the one master process that MasterFixture starts for the "master"
 * collection, and checks their effects in three places: calls recorded in HubServer.Received,
 * files on disk and rows in the admin database. Every check that depends on the master's own
 * timing goes through master.WaitFor, which polls and, on timeout, fails with the master's console
 * output. The master, the database and the static Received log are shared, so the tests pick out
 * their own traces by fresh Guids and names.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using SELDANOR.Data;
using SELDANOR.Deploy.Hubs.Stub;
using SELDANOR.Deploy.SoldavikServiceCommunicator.SoldavikService;
using Xunit;

namespace SELDANOR.Deploy.Hubs.Tests
{
    /// <summary>Jobs of the running master (MasterFixture) that go through the hub stand-ins and the central video API.</summary>
    [Collection("master")]
    public class HubJobsTests
    {
        private readonly MasterFixture master;

        public HubJobsTests(MasterFixture master)
        {
            this.master = master;
        }

        [Fact]
        public void AgentAndValidationMessagesReachTheHubs()
        {
            var itemId = Guid.NewGuid();
            // "hubs_" plus the 32 hex digits of itemId, so the Contains check below matches only
            // this test's validation message.
            var database = "hubs_" + itemId.ToString("N");
            var client = new DeployMasterServiceClient(new BasicHttpBinding(), new EndpointAddress(master.MasterServiceUrl));
            // Expected back on ComponentInstallationItemHub as SendMessage, with these same four
            // arguments in this order.
            client.SendComponentInstalltionItemStatus(itemId, 2, "component", "1.2.3");
            client.UpdateDatabases(new ConnectionData("127.0.0.1", database, "seldanor", "seldanor"), false);
            client.Close();

            // Only the validation message is awaited; the Single query below does not wait, and
            // throws unless exactly one status call for itemId has already been recorded.
            master.WaitFor(() => HubServer.Received.Any(c => c.Hub == "DatabaseValidationHub" && ((string)c.Arguments[0]).Contains(database)), 60, "the database validation message");
            var status = HubServer.Received.Single(c => c.Hub == "ComponentInstallationItemHub" && c.Method == "SendMessage" && (Guid)c.Arguments[0] == itemId);
            // Compares the recorded arguments element by element with the values passed to
            // SendComponentInstalltionItemStatus.
            Assert.Equal(new object[] { itemId, 2, "component", "1.2.3" }, status.Arguments);
        }

        [Fact]
        public void SendCommandRunsTheNamedTaskFile()
        {
            var target = Path.Combine(master.Dir, "task-target");
            Directory.CreateDirectory(target);
            var old = Path.Combine(target, "old.log");
            File.WriteAllText(old, "x");
            // Three hours old against the task's OlderThanHours of 2, so only this file qualifies;
            // fresh.log keeps the current time.
            File.SetLastWriteTime(old, DateTime.Now.AddHours(-3));
            var fresh = Path.Combine(target, "fresh.log");
            File.WriteAllText(fresh, "x");
            var name = "hubs-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(master.BinDir, "Content", "tasks"));
            // One DeleteFiles operation on the target folder; the file name without .xml is the
            // command name sent below.
            File.WriteAllText(Path.Combine(master.BinDir, "Content", "tasks", name + ".xml"),
                "<Task><Parameters/><Operations><Operation Name=\"clean\" Type=\"DeleteFiles\"><Targets><Target>" + target + "</Target></Targets>" +
                "<Settings><Setting Name=\"OlderThanHours\">2</Setting></Settings></Operation></Operations></Task>");

            // Addressed by the ClientId that the fixture saw join ClientOperationsHub.
            HubServer.SendCommand(master.ClientId.ToString(), name);

            master.WaitFor(() => !File.Exists(old), 60, "the task to delete the old file");
            // Checked only after old.log is gone, so the task has already run over the folder.
            Assert.True(File.Exists(fresh));
            File.Delete(Path.Combine(master.BinDir, "Content", "tasks", name + ".xml"));
        }

        [Fact]
        public void CentralVideosAreSyncedIntoFoldersAndDatabase()
        {
            // Waits up to 90 s; the COUNT comes back as a boxed number and is compared through its
            // string form.
            master.WaitFor(() => master.Query("SELECT COUNT(*) FROM VideoLocalizations WHERE VideoId = @p0", master.VideoId.ToString()).ToString() == "1", 90, "the video sync");

            // The contents embed VideoId, so only files synced from this run's central folder
            // match; the folders are the ones Seed wrote into the profile settings.
            Assert.Equal("video bytes " + master.VideoId, File.ReadAllText(Path.Combine(master.Dir, "videos", "intro.mp4")));
            Assert.Equal("thumb bytes " + master.VideoId, File.ReadAllText(Path.Combine(master.Dir, "thumbs", "intro.png")));
            // The localization's title, not the video's own "Intro".
            Assert.Equal("Introducere", master.Query("SELECT Title FROM VideoLocalizations WHERE VideoId = @p0", master.VideoId.ToString()));
        }

        [Fact]
        public void ScheduledInstallationIsStartedAtItsTime()
        {
            var installedApplicationId = Guid.NewGuid();
            var scheduledId = Guid.NewGuid();
            // The scheduled row below names this installed application, which links to the
            // application in the catalogue.
            master.Query("INSERT INTO InstalledApplications (Id, ApplicationId, Name) VALUES (@p0, @p1, 'hubs')", installedApplicationId.ToString(), master.ApplicationId.ToString());
            // Discovery runs every minute (Scheduler:DiscoverMinutes = 1), so a time 70 s ahead is seen before it is due.
            var scheduledAt = DateTime.Now.AddSeconds(70);
            master.Query("INSERT INTO ScheduledInstallations (Id, ApplicationId, EnvironmentId, ScheduledDate, IsExpired) VALUES (@p0, @p1, @p2, @p3, 0)",
                scheduledId.ToString(), installedApplicationId.ToString(), master.EnvironmentId.ToString(), scheduledAt);

            // Done once the row has either an InstallationId or IsExpired set; 150 s leaves room
            // for the 70 s delay plus a discovery pass.
            master.WaitFor(() => master.Query("SELECT COUNT(*) FROM ScheduledInstallations WHERE Id = @p0 AND (InstallationId IS NOT NULL OR IsExpired = 1)", scheduledId.ToString()).ToString() == "1", 150, "the scheduled installation");

            // Fails if the installation started more than 10 s before its scheduled time.
            Assert.True(DateTime.Now >= scheduledAt.AddSeconds(-10));
            // Convert.ToString turns a NULL column (DBNull) into "", so the next assert tells an
            // expired row from a started one.
            var installationId = Convert.ToString(master.Query("SELECT InstallationId FROM ScheduledInstallations WHERE Id = @p0", scheduledId.ToString()));
            Assert.True(installationId != "", "Not started. Master output:\n" + master.Output);
            Assert.Equal(master.ApplicationId.ToString(), Convert.ToString(master.Query("SELECT ApplicationId FROM Installations WHERE Id = @p0", installationId)));
        }
    }
}
