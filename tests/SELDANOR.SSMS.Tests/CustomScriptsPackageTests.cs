using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SELDANOR.SSMS.Extension;
using SELDANOR.SSMS.Extension.Managers;
using SELDANOR.SSMS.Extension.Windows;
using SsmsHost;
using Xunit;

// The package keeps static state (selected database, log path, edit window): run these one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SELDANOR.SSMS.Tests
{
    /// <summary>The package loaded by the stand-in SSMS host, as SSMS loads it, with a server and a database node.</summary>
    public class CustomScriptsPackageTests : IDisposable
    {
        private readonly string work = Path.Combine(Path.GetTempPath(), "ssms-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string scripts;
        private readonly Host host = new Host();
        private readonly CustomScriptsPackage package = new CustomScriptsPackage();
        private readonly string server, database;

        public CustomScriptsPackageTests()
        {
            scripts = Directory.CreateDirectory(Path.Combine(work, "scripts")).FullName;
            File.WriteAllText(Path.Combine(scripts, "Who.sql"), "select user_name()");
            File.WriteAllText(Path.Combine(scripts, "Sizes.sql"), "USE master\nselect 1");
            Environment.CurrentDirectory = work;   // Mono has no CommonDocuments: the default folder lands here
            server = host.AddServer("srv");
            database = host.AddDatabase("srv", "Sales");
            host.Load(package);
            ChooseFolder(scripts);
        }

        public void Dispose() => Directory.Delete(work, true);

        private void ChooseFolder(string folder)
        {
            using (var form = new SelectScriptsFolderForm(package) { SelectedFolder = folder })
            {
                form.Show();
                ((Button)form.AcceptButton).PerformClick();
            }
        }

        private ToolStripMenuItem CustomScriptsMenu(string urn)
        {
            host.Select(urn);
            return (ToolStripMenuItem)host.ContextMenu(urn).Single();
        }

        [Fact]
        public void MenuListsTheScriptsOfTheFolder()
        {
            host.Select(server);
            var items = CustomScriptsMenu(database).DropDownItems.Cast<ToolStripItem>().Select(i => i.Text);
            Assert.Equal(new[] { "Sizes", "Who", "Edit scripts" }, items.OrderBy(i => i == "Edit scripts").ThenBy(i => i));
        }

        [Fact]
        public void ChosenScriptRunsInTheSelectedDatabase()
        {
            host.Select(server);
            var menu = CustomScriptsMenu(database);
            menu.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Who").PerformClick();
            Application.DoEvents();

            var window = host.QueryWindows.Single();
            Assert.Equal("use [Sales]\ngo\n\nselect user_name()", window.QueryText);
            Assert.Equal(window.QueryText, window.ExecutedText);
        }

        [Fact]
        public void ScriptStartingWithUseKeepsItsOwnDatabase()
        {
            host.Select(server);
            CustomScriptsMenu(database).DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Sizes").PerformClick();
            Assert.Equal("USE master\nselect 1", host.QueryWindows.Single().QueryText);
        }

        [Fact]
        public void FolderIsKeptInTheRegistryAndResetToTheDefault()
        {
            Assert.Equal(scripts, RegistryManager.GetScripsFolderPath(package));

            // the "set default folder" command
            Assert.True(host.Invoke(new Guid("6584fe28-c469-4df6-8b9a-b6d20df736b0"), 0x0100));

            Assert.Equal(package.DefaultFolder, RegistryManager.GetScripsFolderPath(package));
            Assert.Empty(package.Scripts);
        }

        [Fact]
        public void ErrorsLandInTheLogFile()
        {
            // A database reached before its server was ever selected gets no menu; the error is logged.
            host.Select(database);

            var log = File.ReadAllText(Path.Combine(package.DefaultFolder, "log.txt"));
            Assert.Contains("was not present in the dictionary", log);
        }
    }
}
