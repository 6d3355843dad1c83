/*
 * Stand-in SSMS host for the SSMS extension: it loads and sites a package, holds an Object Explorer tree of servers and
 * databases with their context menus, raises the selection-changed event, runs menu commands, and opens query windows.
 * A query window "executes" its text (records it in ExecutedText) when it gets F5, as SSMS runs a query on F5; there
 * is no SQL Server behind it. Keys reach a window only when it is active: under Xvfb a window manager must run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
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
            package.SetSite(this);
        }

        public string AddServer(string name) => Add(null, $"Server[@Name='{name}']", name).Context;

        public string AddDatabase(string server, string name)
        {
            var serverNode = nodes[$"Server[@Name='{server}']"];
            var folder = Add(serverNode, serverNode.Context + "/DatabasesFolder", "Databases");
            return Add(folder, $"{serverNode.Context}/Database[@Name='{name}']", name).Context;
        }

        private Node Add(Node parent, string urn, string name)
        {
            if (!nodes.TryGetValue(urn, out var node))
            {
                nodes[urn] = node = new Node(name, urn, parent);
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
        public Node(string name, string context, Node parent) { Name = name; Context = context; Parent = parent; }
        public string Name { get; }
        public string Context { get; }
        public INodeInformation Parent { get; }
        public Menu Menu { get; } = new Menu();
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
