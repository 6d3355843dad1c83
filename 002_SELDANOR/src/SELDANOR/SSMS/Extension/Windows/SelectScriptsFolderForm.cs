/*
 * Dialog of the "set scripts folder" command: picks the folder whose *.sql files the Custom scripts menu lists, stores
 * it in the registry and reloads the scripts.
 */
using SELDANOR.SSMS.Extension.Managers;
using System;
using System.IO;
using System.Windows.Forms;

namespace SELDANOR.SSMS.Extension.Windows
{
    public class SelectScriptsFolderForm : Form
    {
        private readonly CustomScriptsPackage Package;
        private readonly TextBox FolderPath = new TextBox { Width = 420 };

        public SelectScriptsFolderForm(CustomScriptsPackage package)
        {
            Package = package;
            Text = "Scripts folder";
            Width = 640;
            Height = 110;
            // Starts from the package's current folder, so OK without a change stores the same
            // path again and Browse opens there.
            FolderPath.Text = package.ScriptsFolder;

            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
            panel.Controls.Add(FolderPath);
            var browse = new Button { Text = "Browse..." };
            browse.Click += Browse_Click;
            panel.Controls.Add(browse);
            var ok = new Button { Text = "OK" };
            ok.Click += Ok_Click;
            panel.Controls.Add(ok);
            Controls.Add(panel);
            AcceptButton = ok;
        }

        /// <summary>
        /// Reads the text box as typed, without trimming, so OK checks and stores exactly what the
        /// box shows.
        /// </summary>
        public string SelectedFolder
        {
            get { return FolderPath.Text; }
            set { FolderPath.Text = value; }
        }

        private void Browse_Click(object sender, EventArgs e)
        {
            // The browser opens at the typed path; cancelling it leaves the box unchanged.
            using (var dialog = new FolderBrowserDialog { SelectedPath = FolderPath.Text })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    FolderPath.Text = dialog.SelectedPath;
                }
            }
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            // A path that does not exist is refused before anything is stored, and the dialog
            // stays open for another try.
            if (!Directory.Exists(SelectedFolder))
            {
                MessageBox.Show("The folder does not exist");
                return;
            }
            RegistryManager.SetScriptsFolderPath(Package, SelectedFolder);
            // LoadScripts replaces the package's Scripts list.
            Package.LoadScripts();
            // Only this path sets OK, so a caller of ShowDialog can tell a stored folder from a
            // dialog closed any other way.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
