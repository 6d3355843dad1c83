using System;
using SELDANOR.Automation.Sql;
using SELDANOR.Data;

// Generates or installs a database package with SELDANOR.Automation.Sql (needs SQL Server; DacFx runs on Windows only):
//   AutomationSql.exe generate "<connection string>" <package folder> [DacPac|Dbp|BackupRestore]
//   AutomationSql.exe install  "<connection string>" <package file>   [DacPac|Dbp|BackupRestore] [overwrite]
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.WriteLine("usage: AutomationSql generate|install <connection string> <folder or file> [DacPac|Dbp|BackupRestore] [overwrite]");
            return 1;
        }
        var connectionData = new ConnectionData(args[1]);
        var strategy = args.Length > 3 ? (DatabaseDeploymentStrategy)Enum.Parse(typeof(DatabaseDeploymentStrategy), args[3]) : DatabaseDeploymentStrategy.DacPac;
        Action<SELDANOR.Automation.Progress> progress = p => Console.WriteLine(p.Message);

        if (args[0] == "generate")
        {
            Console.WriteLine("Package: " + new DatabaseUpdater().GenerateDatabasePackage(args[2], connectionData, progress, strategy));
        }
        else
        {
            new DatabaseUpdater().UpdateDatabase(args[2], connectionData, progress, strategy, args.Length > 4 && args[4] == "overwrite");
        }
        return 0;
    }
}
