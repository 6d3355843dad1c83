/*
 * Registers a menu command that resets the scripts folder to the package's DefaultFolder. It
 * stores that folder through RegistryManager and then reloads the scripts. Initialize must run
 * once after the package exists. Each call builds a new instance and registers the handler again.
 */
using Microsoft.SqlServer.Management.SqlStudio.Explorer;
using SELDANOR.SSMS.Extension.Managers;
using Microsoft.VisualStudio.Shell;
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;

namespace SELDANOR.SSMS.Extension.Commands
{
    /// <summary>
    /// Command handler
    /// </summary>
    internal sealed class SetDefaultFolderCommand
    {
        /// <summary>
        /// Command ID.
        /// </summary>
        public const int CommandId = 0x0100;

        /// <summary>
        /// Command menu group (command set GUID).
        /// </summary>
        public static readonly Guid CommandSet = new Guid("6584fe28-c469-4df6-8b9a-b6d20df736b0");

        /// <summary>
        /// Reference to the package who owns this command
        /// </summary>
        private readonly CustomScriptsPackage package;

        /// <summary>
        /// Initializes a new instance of the <see cref="SetDefaultFolderCommand"/> class.
        /// Adds our command handlers for menu (commands must exist in the command table file)
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        private SetDefaultFolderCommand(CustomScriptsPackage package)
        {
            if (package == null)
            {
                throw new ArgumentNullException(nameof(package));
            }

            this.package = package;

            // The package itself acts as the service provider.
            OleMenuCommandService commandService = this.ServiceProvider.GetService(typeof(IMenuCommandService)) as OleMenuCommandService;

            // If the command service is missing, the constructor still succeeds, but the command
            // is never registered and clicks do nothing.
            if (commandService != null)
            {
                // It shares CommandSet with SetScriptsFolderCommand, and the two commands differ
                // only by CommandId: 0x0100 here and 0x1151 there.
                var menuCommandID = new CommandID(CommandSet, CommandId);
                var menuItem = new MenuCommand(this.MenuItemCallback, menuCommandID);
                commandService.AddCommand(menuItem);
            }
        }

        /// <summary>
        /// Gets the instance of the command.
        /// </summary>
        public static SetDefaultFolderCommand Instance
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the service provider from the owner package.
        /// </summary>
        private System.IServiceProvider ServiceProvider
        {
            get
            {
                return this.package;
            }
        }
        /// <summary>
        /// Initializes the singleton instance of the command.
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        public static void Initialize(CustomScriptsPackage package)
        {
            Instance = new SetDefaultFolderCommand(package);
        }

        /// <summary>
        /// This function is the callback used to execute the command when the menu item is clicked.
        /// See the constructor to see how the menu item is associated with this function using
        /// OleMenuCommandService service and MenuCommand class.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void MenuItemCallback(object sender, EventArgs e)
        {
            // SetScriptsFolderPath ignores a blank DefaultFolder, so then the stored folder stays
            // as it was. LoadScripts still runs afterwards.
            RegistryManager.SetScriptsFolderPath(package, package.DefaultFolder);
            package.LoadScripts();
        }

    }
}
