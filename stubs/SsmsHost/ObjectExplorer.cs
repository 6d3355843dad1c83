/*
 * Stand-in for the SSMS 17 Object Explorer and query-editor types (SqlWorkbench.Interfaces,
 * Microsoft.SqlServer.Management.SqlStudio.Explorer) that the SSMS extension calls: not SSMS, only those members.
 * The tree of nodes, the menus and the query windows behind them are the stand-in host's (SsmsHost.Host).
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Microsoft.SqlServer.Management.UI.VSIntegration.Editors
{
    public enum ScriptType { Sql }
}

namespace Microsoft.SqlServer.Management.UI.VSIntegration
{
    using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;

    public interface IScriptFactory { void CreateNewBlankScript(ScriptType scriptType); }

    public static class ServiceCache
    {
        public static IScriptFactory ScriptFactory { get; set; }
        public static EnvDTE._DTE ExtensibilityModel { get; set; }
    }
}

namespace Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer
{
    public abstract class HierarchyObject : ICloneable
    {
        public abstract void AddChild(string name, object child);
        public abstract object Clone();
    }

    public interface IWinformsMenuHandler { ToolStripItem[] GetMenuItems(); }
    public interface IMenuHandler { }
    public interface IObjectExplorerService { }

    public interface INodeInformation : IServiceProvider
    {
        string Name { get; }
        string Context { get; }
        INodeInformation Parent { get; }
    }

    public interface INavigationContext { string Context { get; } }

    public class NodesChangedEventArgs : EventArgs { }
    public delegate void NodesChangedEventHandler(object sender, NodesChangedEventArgs args);

    public interface INavigationContextProvider
    {
        INavigationContext CurrentContext { get; }
        event NodesChangedEventHandler CurrentContextChanged;
    }
}

namespace Microsoft.SqlServer.Management.SqlStudio.Explorer
{
    using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;

    public class ContextService : Component
    {
        public ContextService(INavigationContextProvider objectExplorerContext) { ObjectExplorerContext = objectExplorerContext; }
        public INavigationContextProvider ObjectExplorerContext { get; }
    }

    public class ObjectExplorerService : Component, IObjectExplorerService
    {
        private readonly Func<string, INodeInformation> findNode;
        public ObjectExplorerService(Func<string, INodeInformation> findNode) { this.findNode = findNode; }
        public INodeInformation FindNode(string urn) => findNode(urn);
    }
}
