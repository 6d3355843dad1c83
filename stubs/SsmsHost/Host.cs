/*
 * Stand-in SSMS host for the SSMS extension: it loads and sites a package, holds an Object Explorer tree of servers and
 * databases with their context menus, raises the selection-changed event, runs menu commands, and opens query windows.
 * A query window "executes" its text (records it in ExecutedText) when it gets F5, as SSMS runs a query on F5; there
 * is no SQL Server behind it. Keys reach a window only when it is active: under Xvfb a window manager must run.
 * As in SSMS, the database nodes of a server share one menu handler. The main menus show the entries of the package's
 * command table: SSMS reads the compiled Menus.ctmenu, this host the .vsct source beside the package assembly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.SqlServer.Management.SqlStudio.Explorer;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;

namespace SsmsHost
{
    public class Host : IServiceProvider, INavigationContextProvider, IScriptFactory, EnvDTE._DTE
    {
        private readonly Dictionary<string, Node> nodes = new Dictionary<string, Node>();
        private readonly ObjectExplorerService objectExplorer;
        private Microsoft.VisualStudio.Shell.Package package;
        private XDocument commandTable;

        public Host()
        {
            objectExplorer = new ObjectExplorerService(urn => nodes.TryGetValue(urn, out var node) ? node : null);
            var container = new Container();
            container.Add(new ContextService(this));
            container.Add(objectExplorer);
            ServiceCache.ScriptFactory = this;
            ServiceCache.ExtensibilityModel = this;
        }

        public List<QueryWindow> QueryWindows { get; } = new List<QueryWindow>();
        public INavigationContext CurrentContext { get; private set; }
        public event NodesChangedEventHandler CurrentContextChanged;
        public EnvDTE._DTE Application => this;
        public EnvDTE.Document ActiveDocument { get; private set; }

        public void Load(Microsoft.VisualStudio.Shell.Package package)
        {
            this.package = package;
            // CodeBase, not Location: a test runner may run a shadow copy of the assembly without the files beside it.
            var vsct = Path.Combine(Path.GetDirectoryName(new Uri(package.GetType().Assembly.CodeBase).LocalPath), package.GetType().Name + ".vsct");
            if (package.GetType().IsDefined(typeof(Microsoft.VisualStudio.Shell.ProvideMenuResourceAttribute), false) && File.Exists(vsct))
            {
                commandTable = XDocument.Load(vsct);
            }
            package.SetSite(this);
        }

        public string AddServer(string name) => Add(null, $"Server[@Name='{name}']", name).Context;

        public string AddDatabase(string server, string name)
        {
            var serverNode = nodes[$"Server[@Name='{server}']"];
            var folder = Add(serverNode, serverNode.Context + "/DatabasesFolder", "Databases");
            var shared = nodes.Values.FirstOrDefault(n => n.Parent == folder)?.Menu;
            return Add(folder, $"{serverNode.Context}/Database[@Name='{name}']", name, shared).Context;
        }

        private Node Add(Node parent, string urn, string name, Menu menu = null)
        {
            if (!nodes.TryGetValue(urn, out var node))
            {
                nodes[urn] = node = new Node(name, urn, parent, menu ?? new Menu());
            }
            return node;
        }

        /// <summary>Selects a node in Object Explorer, as a click on it does.</summary>
        public void Select(string urn)
        {
            CurrentContext = new NavigationContext(urn);
            CurrentContextChanged?.Invoke(this, new NodesChangedEventArgs());
        }

        /// <summary>The items the node's context menu shows, built from what packages added to it.</summary>
        public ToolStripItem[] ContextMenu(string urn) =>
            nodes[urn].Menu.Children.Values.OfType<IWinformsMenuHandler>().SelectMany(h => h.GetMenuItems()).ToArray();

        /// <summary>
        /// The entries the package's command table places in a main menu ("Tools" for IDM_VS_MENU_TOOLS), through its
        /// groups; a click runs the button's command as the shell does.
        /// </summary>
        public ToolStripItem[] MainMenu(string name)
        {
            XNamespace ns = "http://schemas.microsoft.com/VisualStudio/2005-10-18/CommandTable";
            if (commandTable == null)
            {
                return new ToolStripItem[0];
            }
            string Key(XElement e) => (string)e.Attribute("guid") + "/" + (string)e.Attribute("id");
            var groups = commandTable.Descendants(ns + "Group")
                .Where(g => (string)g.Element(ns + "Parent").Attribute("id") == "IDM_VS_MENU_" + name.ToUpperInvariant()).Select(Key).ToList();
            var symbols = commandTable.Descendants(ns + "GuidSymbol").ToDictionary(g => (string)g.Attribute("name"));
            return commandTable.Descendants(ns + "Button").Where(b => groups.Contains(Key(b.Element(ns + "Parent")))).Select(b =>
            {
                var set = symbols[(string)b.Attribute("guid")];
                var id = (string)set.Elements(ns + "IDSymbol").Single(i => (string)i.Attribute("name") == (string)b.Attribute("id")).Attribute("value");
                var item = new ToolStripMenuItem(b.Descendants(ns + "ButtonText").Single().Value);
                item.Click += (s, e) => Invoke(new Guid((string)set.Attribute("value")), Convert.ToInt32(id, id.StartsWith("0x") ? 16 : 10));
                return (ToolStripItem)item;
            }).ToArray();
        }

        public bool Invoke(Guid commandSet, int commandId) =>
            ((IMenuCommandService)package.GetService(typeof(IMenuCommandService))).GlobalInvoke(new CommandID(commandSet, commandId));

        public object GetService(Type serviceType) => serviceType == typeof(IObjectExplorerService) ? objectExplorer : null;

        public void CreateNewBlankScript(ScriptType scriptType)
        {
            var window = new QueryWindow();
            QueryWindows.Add(window);
            ActiveDocument = window;
            window.Show();
            window.Activate();
            System.Windows.Forms.Application.DoEvents();
        }

        private class NavigationContext : INavigationContext
        {
            public NavigationContext(string context) { Context = context; }
            public string Context { get; }
        }
    }

    public class Node : INodeInformation
    {
        public Node(string name, string context, Node parent, Menu menu) { Name = name; Context = context; Parent = parent; Menu = menu; }
        public string Name { get; }
        public string Context { get; }
        public INodeInformation Parent { get; }
        public Menu Menu { get; }
        public object GetService(Type serviceType) => serviceType == typeof(IMenuHandler) ? Menu : null;
    }

    public class Menu : HierarchyObject, IMenuHandler
    {
        public Dictionary<string, object> Children { get; } = new Dictionary<string, object>();
        public override void AddChild(string name, object child) { Children[name] = child; }
        public override object Clone()
        {
            var clone = new Menu();
            foreach (var child in Children) clone.Children.Add(child.Key, child.Value);
            return clone;
        }
    }

    public class QueryWindow : Form, EnvDTE.Document, EnvDTE.TextDocument, EnvDTE.TextPoint, EnvDTE.EditPoint
    {
        private readonly TextBox editor = new TextBox { Multiline = true, Dock = DockStyle.Fill };

        public QueryWindow()
        {
            Text = "SQLQuery";
            KeyPreview = true;
            Controls.Add(editor);
            // Mono's SendKeys delivers "{F5}" as the key of its code, 0x74, read as the letter T: take both as F5.
            KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.F5 || e.KeyCode == Keys.T)
                {
                    ExecutedText = editor.Text;
                    e.SuppressKeyPress = true;
                }
            };
        }

        public string ExecutedText { get; private set; }
        public string QueryText => editor.Text;
        public object Object(string modelKind) => this;
        public EnvDTE.TextPoint EndPoint => this;
        public EnvDTE.EditPoint CreateEditPoint() => this;
        public void Insert(string text) => editor.AppendText(text);
    }
}
