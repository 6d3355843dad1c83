using System;
using System.ComponentModel.Design;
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
    /// <summary>The package loaded by the stand-in SSMS host, as SSMS loads it, with a server and two database nodes.</summary>
    public class CustomScriptsPackageTests : IDisposable
    {
        private readonly string work = Path.Combine(Path.GetTempPath(), "ssms-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string scripts;
        private readonly Host host = new Host();
        private readonly CustomScriptsPackage package = new CustomScriptsPackage();
        private readonly string server, database, inventory;

        public CustomScriptsPackageTests()
        {
            scripts = Directory.CreateDirectory(Path.Combine(work, "scripts")).FullName;
            File.WriteAllText(Path.Combine(scripts, "Who.sql"), "select user_name()");
            File.WriteAllText(Path.Combine(scripts, "Sizes.sql"), "USE master\nselect 1");
            Environment.CurrentDirectory = work;   // Mono has no CommonDocuments: the default folder lands here
            server = host.AddServer("srv");
            database = host.AddDatabase("srv", "Sales");
            inventory = host.AddDatabase("srv", "Inventory");
            host.Load(package);
            ChooseFolder(scripts);
        }

        public void Dispose() => Directory.Delete(work, true);

        /// <summary>The "set scripts folder" command, reached through its Tools menu entry, answered in its dialog.</summary>
        private void ChooseFolder(string folder)
        {
            var dialog = AnswerModal(() => Click(host.MainMenu("Tools"), "Set custom scripts folder..."), form =>
            {
                ((SelectScriptsFolderForm)form).SelectedFolder = folder;
                ((Button)form.AcceptButton).PerformClick();
            });
            Assert.IsType<SelectScriptsFolderForm>(dialog);
        }

        /// <summary>Runs the click and answers the modal form it opens (a dialog or a message box); returns that form.</summary>
        private static Form AnswerModal(Action click, Action<Form> answer)
        {
            Form modal = null;
            EventHandler idle = null;
            idle = (s, e) =>
            {
                modal = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (modal != null)
                {
                    Application.Idle -= idle;
                    answer(modal);
                }
            };
            Application.Idle += idle;
            click();
            Application.Idle -= idle;
            return modal;
        }

        private static void Click(ToolStripItem[] items, string text)
        {
            items.Single(i => i.Text == text).PerformClick();
            Application.DoEvents();
        }

        private ToolStripMenuItem CustomScriptsMenu(string urn)
        {
            host.Select(urn);
            return (ToolStripMenuItem)host.ContextMenu(urn).Single();
        }

        private static string[] Names(ToolStripMenuItem menu) => menu.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray();

        [Fact]
        public void MenuListsTheScriptsOfTheFolder()
        {
            // A database clicked without selecting its server node first, as a user who expands the server does.
            var items = Names(CustomScriptsMenu(database));
            Assert.Equal(new[] { "Sizes", "Who", "Edit scripts" }, items.OrderBy(i => i == "Edit scripts").ThenBy(i => i));
        }

        [Fact]
        public void ChosenScriptRunsInTheSelectedDatabase()
        {
            host.Select(server);
            CustomScriptsMenu(database);
            // A second database of the same server.
            Click(CustomScriptsMenu(inventory).DropDownItems.Cast<ToolStripItem>().ToArray(), "Who");

            var window = host.QueryWindows.Single();
            Assert.Equal("use [Inventory]\ngo\n\nselect user_name()", window.QueryText);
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
        public void EditScriptsWindowRunsSavesAndRefusesAnEmptyName()
        {
            host.Select(server);
            Click(CustomScriptsMenu(database).DropDownItems.Cast<ToolStripItem>().ToArray(), "Edit scripts");
            // Reopened on another database while the folder is unchanged: the same window.
            Click(CustomScriptsMenu(inventory).DropDownItems.Cast<ToolStripItem>().ToArray(), "Edit scripts");
            var window = Application.OpenForms.OfType<EditScriptsWindow>().Single(w => w.ScriptBaseFolder == scripts);
            var list = window.Controls.OfType<ListBox>().Single();
            var buttons = window.Controls.OfType<FlowLayoutPanel>().Single();
            var name = buttons.Controls.OfType<TextBox>().Single();
            var editor = window.Controls.OfType<TextBox>().Single();
            Action<string> press = text => buttons.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick();
            try
            {
                list.SelectedItem = "Who";
                press("Run");
                Application.DoEvents();
                Assert.Equal("use [Inventory]\ngo\n\nselect user_name()", host.QueryWindows.Single().QueryText);

                // After a reload of the same folder, a script saved in the window reaches the menu.
                ChooseFolder(scripts);
                name.Text = "Added";
                editor.Text = "select 2";
                press("Save");
                Assert.Contains("Added", Names(CustomScriptsMenu(inventory)));

                // An empty name is refused with a message, on Save and on Rename.
                name.Text = " ";
                Assert.NotNull(AnswerModal(() => press("Save"), form => form.Close()));
                list.SelectedItem = "Who";
                name.Text = "";
                Assert.NotNull(AnswerModal(() => press("Rename"), form => form.Close()));
                Assert.False(File.Exists(Path.Combine(scripts, ".sql")));
                Assert.True(File.Exists(Path.Combine(scripts, "Who.sql")));
                Assert.DoesNotContain("", list.Items.Cast<string>());
                Assert.DoesNotContain("", Names(CustomScriptsMenu(database)));
            }
            finally
            {
                window.Close();
            }
        }

        [Fact]
        public void RenameThatCannotWriteKeepsTheOldScript()
        {
            // A folder already holds the new name, so the new file cannot be written.
            Directory.CreateDirectory(Path.Combine(scripts, "Taken.sql"));
            var saved = true;
            Assert.NotNull(AnswerModal(() => saved = new FileManager(scripts).SaveContenToFileAs("Who.sql", "Taken.sql", "select 2", true, true), form => form.Close()));
            Assert.False(saved);
            Assert.Equal("select user_name()", File.ReadAllText(Path.Combine(scripts, "Who.sql")));
        }

        [Fact]
        public void FolderIsKeptInTheRegistryAndResetToTheDefault()
        {
            Assert.Equal(scripts, RegistryManager.GetScripsFolderPath(package));

            Click(host.MainMenu("Tools"), "Use the default custom scripts folder");

            Assert.Equal(package.DefaultFolder, RegistryManager.GetScripsFolderPath(package));
            Assert.Empty(package.Scripts);
        }

        [Fact]
        public void ErrorsLandInTheLogFile()
        {
            // A shell that offers no Object Explorer: Initialize fails on the missing service and logs it.
            new CustomScriptsPackage().SetSite(new ServiceContainer());

            var log = File.ReadAllText(Path.Combine(package.DefaultFolder, "log.txt"));
            Assert.Contains("Object reference not set", log);
        }
    }
}
