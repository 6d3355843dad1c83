/*
 * The one shared "Edit scripts" window: lists the scripts of the scripts folder, shows the chosen one in an editor,
 * saves, renames or deletes it, or runs it in a new query window for the database selected in Object Explorer now.
 * It edits the package's current Scripts list in place (LoadScripts replaces the list), so the Custom scripts menu
 * follows what is saved, renamed or deleted.
 */
using SELDANOR.SSMS.Extension.Commands;
using SELDANOR.SSMS.Extension.Managers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace SELDANOR.SSMS.Extension.Windows
{
    public class EditScriptsWindow : Form
    {
        private readonly CustomScriptsPackage Package;
        private readonly FileManager Files;
        private readonly ListBox ScriptsList = new ListBox { Dock = DockStyle.Left, Width = 220 };
        private readonly TextBox Editor = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both };
        private readonly TextBox ScriptName = new TextBox { Width = 220 };

        public string ScriptBaseFolder { get; }

        public EditScriptsWindow(CustomScriptsPackage package)
        {
            Package = package;
            ScriptBaseFolder = package.ScriptsFolder;
            Files = new FileManager(ScriptBaseFolder);
            Text = "Edit scripts";
            Width = 900;
            Height = 600;

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            buttons.Controls.Add(ScriptName);
            AddButton(buttons, "Save", Save_Click);
            AddButton(buttons, "Rename", Rename_Click);
            AddButton(buttons, "Delete", Delete_Click);
            AddButton(buttons, "Run", Run_Click);
            Controls.Add(Editor);
            Controls.Add(ScriptsList);
            Controls.Add(buttons);

            ScriptsList.SelectedIndexChanged += ScriptsList_SelectedIndexChanged;
            FillList();
        }

        /// <summary>The package's current list (LoadScripts replaces it).</summary>
        private List<string> Scripts => Package.Scripts;

        /// <summary>Found by the name shown, as the list may have been reloaded since it was filled.</summary>
        private string SelectedScript => Scripts.Find(s => Path.GetFileNameWithoutExtension(s) == (string)ScriptsList.SelectedItem);

        /// <summary>The file the name box points at, in the scripts folder, with the .sql extension.</summary>
        private string TargetPath => Path.Combine(ScriptBaseFolder, Path.GetFileNameWithoutExtension(ScriptName.Text.Trim()) + ".sql");

        private static void AddButton(Control parent, string text, EventHandler click)
        {
            var button = new Button { Text = text };
            button.Click += click;
            parent.Controls.Add(button);
        }

        /// <summary>An empty name would write ".sql" into the folder, a script without a name: it is refused.</summary>
        private bool NameIsEmpty()
        {
            if (Path.GetFileNameWithoutExtension(TargetPath).Length > 0)
            {
                return false;
            }
            MessageBox.Show("Enter a script name");
            return true;
        }

        private void FillList(string select = null)
        {
            ScriptsList.Items.Clear();
            foreach (var script in Scripts)
            {
                ScriptsList.Items.Add(Path.GetFileNameWithoutExtension(script));
            }
            ScriptsList.SelectedIndex = select == null ? -1 : Scripts.IndexOf(select);
        }

        private void ScriptsList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SelectedScript == null)
            {
                return;
            }
            ScriptName.Text = Path.GetFileNameWithoutExtension(SelectedScript);
            Editor.Text = Files.ReadAllFile(SelectedScript);
        }

        private void Save_Click(object sender, EventArgs e)
        {
            var path = TargetPath;
            if (NameIsEmpty())
            {
                return;
            }
            if (Files.SaveContentToFile(path, Editor.Text) && !Scripts.Contains(path))
            {
                Scripts.Add(path);
            }
            FillList(path);
        }

        private void Rename_Click(object sender, EventArgs e)
        {
            var old = SelectedScript;
            var path = TargetPath;
            if (old == null || old == path || NameIsEmpty() || !Files.SaveContenToFileAs(old, path, Editor.Text, true))
            {
                return;
            }
            Scripts[Scripts.IndexOf(old)] = path;
            FillList(path);
        }

        private void Delete_Click(object sender, EventArgs e)
        {
            var script = SelectedScript;
            if (script != null && Files.DeleteFile(script))
            {
                Scripts.Remove(script);
                Editor.Clear();
                FillList();
            }
        }

        private void Run_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(Editor.Text))
            {
                MessageBox.Show("Nothing to run");
                return;
            }
            new ScriptRunner().CreateNewScriptWindow(Editor.Text, CustomScriptsPackage.SelectedDatabase);
        }
    }
}
