// Example of SELDANOR.Tasks (029): runs a task definition file through TaskRunner as the deploy
// master's TasksEngine does (GetTask with the connection data, then Run), printing the messages
// of the operations. sample-task.xml writes a file with a Shell operation and deletes it with DeleteFiles.
// Usage: TaskEngine.exe <task xml file>
using System;
using System.IO;
using SELDANOR.Data;
using SELDANOR.Tasks;

class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("Usage: TaskEngine.exe <task xml file>");
            return 2;
        }
        var runner = new TaskRunner();
        runner.Messager.Message += (source, e) => Console.WriteLine("[task] {0}", e.LogMessage);

        Task task = runner.GetTask(File.ReadAllText(args[0]), new ConnectionData());
        runner.Run(task);

        var failed = 0;
        foreach (var operation in task.Operations)
        {
            var error = operation.Result?.Exception;
            Console.WriteLine("Operation {0}: {1}", operation.Name, error == null ? "ok" : error.Message);
            if (error != null) failed++;
        }
        return failed == 0 ? 0 : 1;
    }
}
