/*
 * Watches the license folder under the current directory for .lic files and passes each creation,
 * content change, deletion and rename to LicenseManager, logging each event first. StartWatching
 * creates the watcher only once. StopWatching disposes it so that a later StartWatching can build
 * a new one, while EnableWatching and DisableWatching only pause and resume an existing watcher. A
 * content change pauses the watcher around its hand-off to LicenseManager.
 */
using SELDANOR.Logger;
using System.IO;

namespace SELDANOR.Deploy.Soldavik
{
    /// <summary>
    /// Preload license
    /// </summary>
    public class LicenseStore
    {
        /// <summary>
        /// Forms the watcher filter "*.lic", so other files in the folder raise no events.
        /// </summary>
        public const string LicenseExtension = ".lic";

        /// <summary>
        /// Instance of this class
        /// </summary>
        private static LicenseStore instance;

        /// <summary>
        /// Null before StartWatching succeeds and after StopWatching; every other method checks it
        /// first.
        /// </summary>
        private FileSystemWatcher watcher;
        private string LicensesPath;

        /// <summary>
        /// Internal rather than private, so code in this assembly can create instances apart from
        /// Instance.
        /// </summary>
        internal LicenseStore()
        {
        }

        /// <summary>
        /// Gets the instance of this class
        /// </summary>
        public static LicenseStore Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LicenseStore();
                }

                return instance;
            }
        }

        /// <summary>
        /// Handlers pass only the file name, relative to the watched folder, not the full path.
        /// </summary>
        private void Watcher_Created(object sender, FileSystemEventArgs e)
        {
            Log.Info("Add license " + e.Name);
            LicenseManager.AddLicenseFile(e.Name);
        }

        private void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            Log.Info("Modify content of license " + e.Name);

            // Change events are not raised while the file is being queued, so changes made during
            // AddToQueue are not reported.
            DisableWatching();
            LicenseManager.AddToQueue(e.Name, false);
            // Not reached if AddToQueue throws, and watching then stays paused until
            // EnableWatching is called.
            EnableWatching();
        }

        private void Watcher_Deleted(object sender, FileSystemEventArgs e)
        {
            Log.Info("Delete license " + e.Name);

            LicenseManager.DeleteLicenseFile(e.Name);
        }

        private void Watcher_Renamed(object sender, RenamedEventArgs e)
        {
            Log.Info("Rename license from " + e.OldName + " to " + e.Name);

            LicenseManager.RenameLicenseFile(e.OldName, e.Name);
        }

        /// <summary>
        /// The error is only logged; the watcher's settings are left as they are.
        /// </summary>
        private void Watcher_Error(object sender, ErrorEventArgs e)
        {
            Log.Error(e.GetException());
        }

        public void StartWatching()
        {
            LicensesPath = Path.Combine(Configuration.GetCurrentDirectoryPath(), Configuration.LicenseFolder);
            // LicensesPath is assigned even when this returns early because a watcher exists,
            // LicenseManager.licensesManagers is null, or the path is blank.
            if (watcher != null || LicenseManager.licensesManagers == null || string.IsNullOrWhiteSpace(LicensesPath))
            {
                return;
            }
            // The FileSystemWatcher constructor throws if the folder does not exist;
            // subdirectories are not watched by default.
            watcher = new FileSystemWatcher(LicensesPath, "*" + LicenseExtension);
            watcher.Changed += Watcher_Changed;
            watcher.Created += Watcher_Created;
            watcher.Deleted += Watcher_Deleted;
            watcher.Renamed += Watcher_Renamed;
            watcher.Error += Watcher_Error;

            // Events start only after all handlers are attached, so none are missed by a handler
            // that is not yet attached.
            watcher.EnableRaisingEvents = true;
        }

        public void StopWatching()
        {
            if (watcher == null)
            {
                return;
            }

            // Events are turned off before disposal, and the field is cleared so that
            // StartWatching can create a new watcher.
            watcher.EnableRaisingEvents = false;
            watcher.Dispose();
            watcher = null;
        }

        public void EnableWatching()
        {
            if (watcher == null)
            {
                return;
            }

            watcher.EnableRaisingEvents = true;
        }

        public void DisableWatching()
        {
            if (watcher == null)
            {
                return;
            }

            watcher.EnableRaisingEvents = false;
        }
    }
}
