/*
 * Registers a menu command that opens SelectScriptsFolderForm as a modal dialog for the package.
 * Initialize must run once after the package exists. After that, a click on the menu item,
 * identified by CommandSet and CommandId, reaches MenuItemCallback through the command service.
 */
using Microsoft.SqlServer.Management.SqlStudio.Explorer;
using SELDANOR.SSMS.Extension.Managers;
using SELDANOR.SSMS.Extension.Windows;
using Microsoft.VisualStudio.Shell;
using System;
using System.ComponentModel.Design;
using System.Linq;

namespace SELDANOR.SSMS.Extension.Commands
{
    using System.Windows.Forms;
    using Task = System.Threading.Tasks.Task;

    /// <summary>
    /// Command handler
    /// </summary>
    internal sealed class SetScriptsFolderCommand
    {
        /// <summary>
        /// Command ID.
        /// </summary>
        public const int CommandId = 0x1151;

        /// <summary>
        /// Command menu group (command set GUID).
        /// </summary>
        public static readonly Guid CommandSet = new Guid("6584fe28-c469-4df6-8b9a-b6d20df736b0");

        /// <summary>
        /// VS Package that provides this command, not null.
        /// </summary>
        private readonly CustomScriptsPackage package;

        /// <summary>
        /// Initializes a new instance of the <see cref="SetScriptsFolderCommand"/> class.
        /// Adds our command handlers for menu (commands must exist in the command table file)
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        private SetScriptsFolderCommand(CustomScriptsPackage package)
        {
            if (package == null)
            {
                throw new ArgumentNullException(nameof(package));
            }

            this.package = package;

            // The package itself acts as the service provider. If the command service is missing,
            // the command is silently left unregistered.
            OleMenuCommandService commandService = this.ServiceProvider.GetService(typeof(IMenuCommandService)) as OleMenuCommandService;

            if (commandService != null)
            {
                // It shares CommandSet with SetDefaultFolderCommand, so CommandId alone tells the
                // two handlers apart.
                var menuCommandID = new CommandID(CommandSet, CommandId);
                var menuItem = new MenuCommand(this.MenuItemCallback, menuCommandID);
                commandService.AddCommand(menuItem);
            }
        }

        /// <summary>
        /// Gets the instance of the command.
        /// </summary>
        public static SetScriptsFolderCommand Instance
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
            // Each call replaces Instance and adds another handler to the command service, so one
            // call per package keeps a single handler.
            Instance = new SetScriptsFolderCommand(package);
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
            // ShowDialog blocks until the form closes. Its result is discarded, so this callback
            // does nothing after the form closes.
            new SelectScriptsFolderForm(package).ShowDialog();
        }
    }
}
