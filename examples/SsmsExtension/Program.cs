// Does the SSMS host's part for the extension, with the stand-in host of stubs/SsmsHost: loads CustomScriptsPackage,
// selects a database node in Object Explorer, opens its Custom scripts menu and chooses a script.
// Usage: SsmsExtension.exe <scripts folder> [script name]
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
        var server = host.AddServer("localhost");
        var database = host.AddDatabase("localhost", "Sales");
        var package = new CustomScriptsPackage();
        host.Load(package);
        RegistryManager.SetScriptsFolderPath(package, Path.GetFullPath(args[0]));
        package.LoadScripts();

        host.Select(server);
        host.Select(database);
        var menu = (ToolStripMenuItem)host.ContextMenu(database).Single();
        Console.WriteLine(menu.Text + ": " + string.Join(", ", menu.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text)));

        var script = menu.DropDownItems.Cast<ToolStripItem>().First(i => args.Length < 2 || i.Text == args[1]);
        script.PerformClick();
        Application.DoEvents();
        Console.WriteLine("Executed in the query window:\n" + host.QueryWindows.Last().ExecutedText);
    }
}
