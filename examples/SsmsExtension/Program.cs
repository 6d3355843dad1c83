// Does the SSMS host's part for the extension, with the stand-in host of stubs/SsmsHost: loads CustomScriptsPackage,
// shows the Tools menu entries of its command table, selects the databases Sales and Inventory in Object Explorer
// without selecting their server node first (as a user who expands the server does), opens the Custom scripts menu of
// the chosen database and chooses a script.
// Usage: SsmsExtension.exe <scripts folder> [script name] [database: Sales (default) or Inventory]
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SELDANOR.SSMS.Extension;
using SELDANOR.SSMS.Extension.Managers;

class Program
{
    static void Main(string[] args)
    {
        var host = new SsmsHost.Host();
        host.AddServer("localhost");
        var databases = new[] { "Sales", "Inventory" }.ToDictionary(name => name, name => host.AddDatabase("localhost", name));
        var package = new CustomScriptsPackage();
        host.Load(package);
        Console.WriteLine("Tools: " + string.Join(", ", host.MainMenu("Tools").Select(i => i.Text)));
        RegistryManager.SetScriptsFolderPath(package, Path.GetFullPath(args[0]));
        package.LoadScripts();

        foreach (var name in databases.Keys)
        {
            host.Select(databases[name]);
            var items = host.ContextMenu(databases[name]).Cast<ToolStripMenuItem>();
            Console.WriteLine(name + ": " + string.Join("; ", items.Select(m => m.Text + ": " + string.Join(", ", m.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text)))));
        }

        var database = databases[args.Length > 2 ? args[2] : "Sales"];
        host.Select(database);
        var menu = (ToolStripMenuItem)host.ContextMenu(database).Single();
        var script = menu.DropDownItems.Cast<ToolStripItem>().First(i => args.Length < 2 || i.Text == args[1]);
        script.PerformClick();
        Application.DoEvents();
        Console.WriteLine("Executed in the query window:\n" + host.QueryWindows.Last().ExecutedText);
    }
}
