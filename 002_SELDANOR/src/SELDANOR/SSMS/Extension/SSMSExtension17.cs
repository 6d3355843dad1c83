using EnvDTE;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using Microsoft.SqlServer.Management.SqlStudio.Explorer;
using Microsoft.VisualStudio.Shell;
using SELDANOR.Common.Extensions;
using SELDANOR.SSMS.Extension.Commands;
using SELDANOR.SSMS.Extension.Managers;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Task = System.Threading.Tasks.Task;

namespace SELDANOR.SSMS.Extension
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the 
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell. These attributes tell the pkgdef creation
    /// utility what data to put into .pkgdef file.
    /// </para>
    /// <para>
    /// To get loaded into VS, the package must be referred by &lt;Asset Type="Microsoft.VisualStudio.VsPackage" ...&gt; in .vsixmanifest file.
    /// </para>
    /// </remarks>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    // This attribute is used to register the information needed to show this package
    // in the Help/About dialog of Visual Studio.
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [Guid(CustomScriptsPackage.PackageGuidString)]

    [ProvideMenuResource("Menus.ctmenu", 1)]
    [ProvideAutoLoad("{E80EF1CB-6D64-4609-8FAA-FEACFD3BC89F}")]


    public sealed class CustomScriptsPackage : Package
    {
        /// <summary>
        /// Package identity; the Guid attribute on the class reads this constant, so changing it
        /// registers a different package.
        /// </summary>
        public const string PackageGuidString = "CD6A6535-4B80-4C8A-BF51-90767CC195F4";
        /// <summary>
        /// Subfolder name created under the common documents folder to hold scripts and the log
        /// file.
        /// </summary>
        private const string BaseFolder = "SELDANOR.SSMS.Scripts";
        public string ScriptsFolder { get; set; }
        public string DefaultFolder { get; set; }
        public List<string> Scripts { get; set; }
        /// <summary>
        /// Static so menu items and windows can read the database chosen in Object Explorer without
        /// holding the package.
        /// </summary>
        public static string SelectedDatabase { get; set; }
        private ContextService MenuContext;
        private MenuManager ObjectBrowserMenuManager;

        public CustomScriptsPackage()
        {
        }

        /// <summary>
        /// Any exception here is only logged, so a failure part way leaves later steps undone and
        /// the menu may never appear.
        /// </summary>
        protected override void Initialize()
        {

            try
            {

                base.Initialize();
                // Must run before the log path is set, because the log file lives inside this
                // folder.
                DefaultFolder = GetDefaultFolder();
                // Set before anything else can log, otherwise errors go to the hard-coded default
                // path.
                Logger.LogFilePath = Path.Combine(DefaultFolder, "log.txt");
                SetScriptsFolderCommand.Initialize(this);
                SetDefaultFolderCommand.Initialize(this);

                var ObjectExplorerService = (Microsoft.VisualStudio.Shell.ServiceProvider.GlobalProvider.GetService(typeof(IObjectExplorerService)) as ObjectExplorerService);
                // Assumes the first component of the explorer container is a ContextService; the
                // cast throws otherwise.
                MenuContext = (ContextService)ObjectExplorerService.Container.Components[0];
                ObjectBrowserMenuManager = new MenuManager(ObjectExplorerService);

                //pass the package as to the manager , to be passed into the menu items so when selected from the menu, 
                //the items properties are accessible
                ObjectBrowserMenuManager.Package = this;
                // Requires ObjectBrowserMenuManager to exist, since LoadScripts ends by resetting
                // its menus.
                LoadScripts();

                // Subscribed last so context changes are only handled once scripts are loaded.
                MenuContext.ObjectExplorerContext.CurrentContextChanged += ObjectBrowserMenuManager.ObjectExplorerContext_CurrentContextChanged;



            }
            catch (Exception ex)
            {
                Logger.Error(ex);

            }


        }

        #region MenuFuncitons

        /// <summary>
        /// A blank or whitespace registry value, or a folder that no longer exists, counts as unset,
        /// so the default folder is used and written back.
        /// </summary>
        public void SetScriptsFolder()
        {
            ScriptsFolder = RegistryManager.GetScripsFolderPath(this);

            //if folder is not set in the registry (or is gone), then use default instead 
            if (string.IsNullOrWhiteSpace(ScriptsFolder) || !Directory.Exists(ScriptsFolder))
            {
                ScriptsFolder = DefaultFolder;
                //save default back into registry
                RegistryManager.SetScriptsFolderPath(this, ScriptsFolder);
            }

        }

        /// <summary>
        /// Only top-level *.sql files are listed; an empty folder yields an empty list, not null.
        /// </summary>
        public void LoadScripts()
        {
            SetScriptsFolder();

            Scripts = Directory.GetFiles(ScriptsFolder, "*.sql").ToList();
            ObjectBrowserMenuManager.ResetMenus();
        }

        /// <summary>
        /// Creates the folder on first use so the log and script listing do not fail on a missing
        /// directory.
        /// </summary>
        private string GetDefaultFolder()
        {
            var defaultpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), BaseFolder);
            //check if folder exist 
            if (!Directory.Exists(defaultpath))
            {
                Directory.CreateDirectory(defaultpath);
            }

            return defaultpath;

        }

        #endregion


    }



    public static class Logger
    {
        //default 
        public static string LogFilePath = @"c:\ssmsext17\log.txt";
        /// <summary>
        /// Blank messages are dropped; a write failure here throws to the caller.
        /// </summary>
        public static void Info(string message)
        {

            if (string.IsNullOrWhiteSpace(message))
                return;

            File.AppendAllLines(LogFilePath, new string[] { message });
        }

        /// <summary>
        /// Writes the combined messages of the exception as one entry; null is ignored.
        /// </summary>
        public static void Error(Exception ex)
        {
            if (ex == null)
                return;

            File.AppendAllLines(LogFilePath, new string[] { ex.GetAllMessages() });

        }

    }

}
