/*
 * Stands in for System.Management.Automation (Windows PowerShell hosted in-process through a Runspace and Pipeline),
 * which runs only on Windows. Only the members SELDANOR.Tasks calls: RunspaceFactory.CreateRunspace,
 * RunspaceConfiguration.Create, Runspace.Open/Close/CreatePipeline, Pipeline.Commands/Invoke, Command, CommandParameter,
 * PSObject. A pipeline of script commands is handed to a PowerShell process: the program named by the environment
 * variable POWERSHELL_PATH, else the PowerShell global tool that .ci/run installs (/opt/seldanor-pwsh/pwsh), else "pwsh",
 * run as `-NoProfile -NonInteractive -File script -Name value ...`; each line it writes becomes a PSObject.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Management.Automation.Runspaces;

namespace System.Management.Automation
{
    /// <summary>
    /// Imitates the hosted PowerShell API by running each command of a pipeline as its own pwsh
    /// process. The runspace and its configuration do nothing. Results are the output lines, as
    /// strings wrapped in PSObject, whereas PowerShell runs commands in-process and returns the
    /// objects they emit.
    /// </summary>
    public class PSObject
    {
        public PSObject(object obj)
        {
            BaseObject = obj;
        }

        public object BaseObject { get; private set; }

        public override string ToString()
        {
            return BaseObject == null ? string.Empty : BaseObject.ToString();
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }
}

namespace System.Management.Automation.Runspaces
{
    public sealed class RunspaceConfiguration
    {
        public static RunspaceConfiguration Create()
        {
            return new RunspaceConfiguration();
        }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace(RunspaceConfiguration configuration)
        {
            return new Runspace();
        }
    }

    public sealed class Runspace : IDisposable
    {
        internal Runspace()
        {
        }

        public void Open()
        {
        }

        public void Close()
        {
        }

        public Pipeline CreatePipeline()
        {
            return new Pipeline();
        }

        public void Dispose()
        {
        }
    }

    public sealed class Pipeline : IDisposable
    {
        private const string ToolPath = "/opt/seldanor-pwsh/pwsh";

        internal Pipeline()
        {
        }

        public CommandCollection Commands { get; } = new CommandCollection();

        /// <summary>
        /// Each command's text is passed to -File, so it must be a script path. A parameter with a
        /// null value goes out as a bare name, like a switch. A nonzero exit code throws
        /// RuntimeException carrying the captured standard error.
        /// </summary>
        public Collection<PSObject> Invoke()
        {
            var results = new Collection<PSObject>();
            foreach (var command in Commands)
            {
                var arguments = "-NoProfile -NonInteractive -File " + Quote(command.CommandText) + " " +
                    string.Join(" ", command.Parameters.Select(p => p.Name + (p.Value == null ? string.Empty : " " + Quote(p.Value.ToString()))));
                var info = new ProcessStartInfo(Environment.GetEnvironmentVariable("POWERSHELL_PATH") ?? (IO.File.Exists(ToolPath) ? ToolPath : "pwsh"), arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                using (var process = Process.Start(info))
                {
                    var error = process.StandardError.ReadToEndAsync();
                    string line;
                    while ((line = process.StandardOutput.ReadLine()) != null)
                    {
                        results.Add(new PSObject(line));
                    }
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        throw new RuntimeException(error.Result);
                    }
                }
            }
            return results;
        }

        private static string Quote(string value)
        {
            return "\"" + value.Replace("\"", "\\\"") + "\"";
        }

        public void Dispose()
        {
        }
    }

    public sealed class Command
    {
        public Command(string command)
        {
            CommandText = command;
        }

        public string CommandText { get; private set; }

        public CommandParameterCollection Parameters { get; } = new CommandParameterCollection();
    }

    public sealed class CommandParameter
    {
        public CommandParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }

    public sealed class CommandCollection : Collection<Command>
    {
    }

    public sealed class CommandParameterCollection : Collection<CommandParameter>
    {
    }
}
