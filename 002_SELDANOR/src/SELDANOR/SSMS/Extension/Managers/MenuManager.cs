/*
 * Attaches a custom scripts entry to the Object Explorer context menus of server and database
 * nodes, and records which database is selected. ObjectExplorerContext_CurrentContextChanged is
 * the entry point. It filters the new context string with two regexes, resolves it to a node
 * through ObjectBrowser, and keeps one ObjectBrowserMenu per server in ServerMenus. Whichever of a
 * server node and its databases is handled first creates the server's entry, since a database can be
 * selected without its server node ever being selected. The chosen database name goes to CustomScriptsPackage.SelectedDatabase, and
 * ResetMenus resets every tracked menu.
 */
using EnvDTE;
using SELDANOR.SSMS.Extension;
using SELDANOR.SSMS.Extension.MenuItems;
using Microsoft.SqlServer.Management.SqlStudio.Explorer;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using Task = System.Threading.Tasks.Task;
using System.Collections.Generic;
using System;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using SELDANOR.SSMS.Extension.Windows;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using MenuItemsCollection = System.Collections.Generic.List<SELDANOR.SSMS.Extension.MenuItems.ObjectBrowserMenuItem>;

namespace SELDANOR.SSMS.Extension.Managers
{
    public class MenuManager
    {
        #region Attributes
        /// <summary>
        /// One menu wrapper per server node, keyed by that node's menu handler; database menus are
        /// added to the wrapper of their server.
        /// </summary>
        Dictionary<HierarchyObject, ObjectBrowserMenu> ServerMenus;

        /// <summary>
        /// Key under which the scripts item is added to both the root menu and the databases menu.
        /// </summary>
        private const string MenuName = "CustomScriptsMenu";
        /// <summary>
        /// Context string of the last node that was handled, so selecting the same node again does
        /// no work; it is cleared when the context becomes null.
        /// </summary>
        string LastNavigationContext;

        /// <summary>
        /// Passed to every ObjectBrowserMenuItem created by the event handler.
        /// </summary>
        public CustomScriptsPackage Package { get; set; }

        /// <summary>
        /// Turns a context string into a live Object Explorer node; if it is null, the event
        /// handler does nothing.
        /// </summary>
        ObjectExplorerService ObjectBrowser;

        List<HierarchyObject> MenuHandlers;

        /// <summary>
        /// Matches a server context on its own, for example Server[a]. A bracketed value cannot
        /// contain ']'.
        /// </summary>
        Regex RootRegex = new Regex(@"^Server\[[^\]]*\]$");

        /// <summary>
        /// Matches a database directly under a server, for example Server[a]/Database[b].
        /// Server[a]/Database[b]/Table[c] matches neither regex.
        /// </summary>
        Regex DatabaseRegex = new Regex(@"^Server\[[^\]]*\]/Database\[[^\]]*\]$");
        #endregion

        #region Constructors
        public MenuManager(ObjectExplorerService objectbrowserexplorerservice)
        {
            ServerMenus = new Dictionary<HierarchyObject, ObjectBrowserMenu>();
            ObjectBrowser = objectbrowserexplorerservice;
            MenuHandlers = new List<HierarchyObject>();
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// Runs on every Object Explorer selection change. The sender must be an
        /// INavigationContextProvider, otherwise the cast throws. Every exception in this method is
        /// caught and logged, and none is rethrown.
        /// </summary>
        public void ObjectExplorerContext_CurrentContextChanged(object sender, NodesChangedEventArgs args)
        {
            try
            {

                if (ObjectBrowser == null)
                {
                    return;
                }

                var navigationContextProvider = (INavigationContextProvider)sender;

                // get the new object explorer node
                var nodeContext = navigationContextProvider.CurrentContext;

                if (nodeContext == null)
                {
                    LastNavigationContext = null;
                    return;
                }
                else if (nodeContext.Context == LastNavigationContext)
                {
                    return;
                }
                else if (!RootRegex.IsMatch(nodeContext.Context) && !DatabaseRegex.IsMatch(nodeContext.Context))
                {
                    return;
                }
                else
                {
                    // This is remembered only after the regex filter. After server A, then a
                    // table, then A again, the table leaves the value at A, so the second visit to
                    // A is skipped.
                    LastNavigationContext = nodeContext.Context;
                }

                // The found node's own Context is tested again below to choose the server or
                // database branch.
                var infoNode = ObjectBrowser.FindNode(nodeContext.Context);

                if (infoNode == null)
                {
                    return;
                }

                // The node's name is stored as the selected database in the database branch.
                var pathNode = infoNode.Name;
                
                if (RootRegex.IsMatch(infoNode.Context))
                {
                    // The server node's menu handler service becomes the key for ServerMenus.
                    var hierarchyObject = ((IServiceProvider)infoNode).GetService(typeof(IMenuHandler)) as HierarchyObject;

                    bool itemExists = false;

                    if (ServerMenus.Count > 0)
                    {
                        // Matches keys with Equals; if no key matches, a new ObjectBrowserMenu is
                        // created for this server.
                        foreach (var itemkeys in ServerMenus.Keys)
                        {
                            if (itemkeys.Equals(hierarchyObject))
                            {
                                itemExists = true;
                                break;
                            }
                        }
                    }

                    if (!itemExists)
                    {
                        ServerMenus.Add(hierarchyObject, new ObjectBrowserMenu(hierarchyObject));
                    }

                    // The scripts item is added only while the root menu is empty, so repeated
                    // visits do not stack duplicate entries.
                    if (!ServerMenus[hierarchyObject].RootMenuHasItems)
                    {

                        var scriptMenuItem = new ObjectBrowserMenuItem(Package);
                        
                        ServerMenus[hierarchyObject].AddChildToRoot(MenuName, scriptMenuItem);
                    }

                    // Selecting a server clears any database chosen earlier.
                    CustomScriptsPackage.SelectedDatabase = null;
                }

                if (DatabaseRegex.IsMatch(infoNode.Context))
                {
                    // The node two levels up is taken as the server. A user may expand a server and
                    // click a database without selecting the server node, so the server's entry is
                    // created here when it is missing.
                    var parentHierarchyObject = ((IServiceProvider)infoNode.Parent.Parent).GetService(typeof(IMenuHandler)) as HierarchyObject;

                    if (!ServerMenus.ContainsKey(parentHierarchyObject))
                    {
                        ServerMenus.Add(parentHierarchyObject, new ObjectBrowserMenu(parentHierarchyObject));
                    }

                    if (ServerMenus[parentHierarchyObject].DatabasesMenu == null)
                    {
                        // The databases menu is built once per server, from the menu handler of
                        // the first database node selected (SSMS gives a server's database nodes
                        // one handler).
                        ServerMenus[parentHierarchyObject].AddDatabasesMenu(((IServiceProvider)infoNode).GetService(typeof(IMenuHandler)));
                    }

                    if (!ServerMenus[parentHierarchyObject].DatabasesMenuHasItems)
                    {
                        var scriptMenuItem = new ObjectBrowserMenuItem(Package);

                        ServerMenus[parentHierarchyObject].AddChildToDatabasesMenu(MenuName, scriptMenuItem);
                    }

                    // For example, selecting Server[a]/Database[b] stores the node's name as
                    // SelectedDatabase.
                    if (pathNode != CustomScriptsPackage.SelectedDatabase)
                    {
                        CustomScriptsPackage.SelectedDatabase = pathNode;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Calls Reset on each tracked server menu. The dictionary entries are kept, so later
        /// selections reuse the same ObjectBrowserMenu objects.
        /// </summary>
        public void ResetMenus()
        {
            if (ServerMenus != null || ServerMenus.Count > 0)
            {
                foreach (var serverMenu in ServerMenus)
                {
                    serverMenu.Value.Reset();
                }
            }
        }
        #endregion
    }
}
