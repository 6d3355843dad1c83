/*
 * Builds the "Custom scripts" context menu: one item per script path in the package's Scripts
 * list, then an "Edit scripts" item. Clicking a script item reads that file and opens its text in
 * a new script window against CustomScriptsPackage.SelectedDatabase. Clicking "Edit scripts" shows
 * a single EditScriptsWindow, which is shared through a static field by every
 * ObjectBrowserMenuItem.
 */
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using SELDANOR.Common.Extensions;
using SELDANOR.SSMS.Extension.Commands;
using SELDANOR.SSMS.Extension.Managers;
using SELDANOR.SSMS.Extension.Windows;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace SELDANOR.SSMS.Extension.MenuItems
{
    public class ObjectBrowserMenuItem : IWinformsMenuHandler
    {

        private CustomScriptsPackage Package;
        private static EditScriptsWindow EditScriptWindow;

        public ObjectBrowserMenuItem()
        {

        }

        /// <summary>
        /// The parameterless constructor leaves Package null, so the menu then holds only "Edit
        /// scripts".
        /// </summary>
        public ObjectBrowserMenuItem(CustomScriptsPackage package)
        {
            Package = package;
        }


        public ToolStripItem[] GetMenuItems()
        {
            //scriptsmenu is the top level menu item 
            ToolStripMenuItem scriptsmenu = new ToolStripMenuItem("Custom scripts");

            //check if custom scripts have been created, for the first time the submenu is loaded it will be null
            if (Package != null && Package.Scripts.Any())
            {
                foreach (var item in Package.Scripts)
                {

                    // The label is the file name without folder or extension, so
                    // "C:\Scripts\Top10.sql" shows as "Top10", while the full path is kept for
                    // reading.
                    ScriptMenuItem menuItem = new ScriptMenuItem(Path.GetFileNameWithoutExtension(item), item);

                    //add on the new menu item , with function to run in scripts runner
                    menuItem.Click += menuItem.ScriptItem_Click;
                    scriptsmenu.DropDownItems.Add(menuItem);
                }

            }

            ToolStripMenuItem editscripts = new ToolStripMenuItem("Edit scripts");
            editscripts.Tag = false;
            editscripts.Click += Edit_Click;
            scriptsmenu.DropDownItems.Add(editscripts);

            return new ToolStripItem[] { scriptsmenu };


        }


        #region ClickFunctions
        private void Edit_Click(object sender, EventArgs e)
        {
            try
            {
                // A window the user closed is disposed, so a new one is built rather than shown
                // again.
                if (EditScriptWindow == null || EditScriptWindow.IsDisposed)
                {
                    EditScriptWindow = new EditScriptsWindow(Package);
                }
                else
                {
                    // The ordinal, case-sensitive compare means a window opened on an older
                    // scripts folder is closed and rebuilt on the current one.
                    if (EditScriptWindow.ScriptBaseFolder != Package.ScriptsFolder)
                    {
                        EditScriptWindow.Close();
                        EditScriptWindow.Dispose();
                        EditScriptWindow = new EditScriptsWindow(Package);
                    }

                }


                EditScriptWindow.Show();
                // Setting Normal restores a minimized window, so Activate brings a visible window
                // to the front.
                EditScriptWindow.WindowState = FormWindowState.Normal;
                EditScriptWindow.Activate();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.GetAllMessages());
                Logger.Error(ex);
            }
        }


        #endregion

    }

    public class ScriptMenuItem : ToolStripMenuItem
    {
        public string ScriptName { get; set; }
        public string FilePath { get; set; }

        public ScriptMenuItem(string name, string filepath) : base(name)
        {
            ScriptName = name;
            FilePath = filepath;
        }

        public void ScriptItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The static value is read when the item is clicked, not when the menu is built.
                var selecteddb = CustomScriptsPackage.SelectedDatabase;

                var filemanager = new FileManager();
                // The path is used as given, with no base folder. If the read fails, FileManager
                // shows a message and returns null, which falls into the "Nothing to run" case.
                var content = filemanager.ReadAllFile(FilePath);

                // A file that holds only whitespace counts as nothing to run.
                if (string.IsNullOrWhiteSpace(content))
                {
                    MessageBox.Show("Nothing to run");
                    return;
                }
                ScriptRunner scriptrunner = new ScriptRunner();
                scriptrunner.CreateNewScriptWindow(content, selecteddb);
              
            }
            catch (Exception ex)
            {
                // Errors here are only logged; unlike Edit_Click, no message box is shown.
                Logger.Error(ex);
            }

        }
    }

}
