/*
 * Runs an external executable as one task step configured from XML. ReadConfiguration resolves the
 * executable, arguments, command and working directory, replacing [Key] placeholders with task
 * parameter values. It also reads the process settings and builds the list of accepted exit codes.
 * Execute can skip the run when a matching process is already running; otherwise it starts the
 * process through Shell, sends its output to the log, checks the exit code against the accepted
 * list and then runs any configured Assert.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using SELDANOR.Common;
using SELDANOR.Logger;
using SELDANOR.Tasks.Operations.Results;

namespace SELDANOR.Tasks.Operations
{
    public class ShellOperation : Operation
    {
        private string executablePath;
        private string arguments;
        private bool checkifAlreadyOpened;
        /// <summary>
        /// hideWindow and waitForExit start as true, and the other flags start as false until a
        /// Setting element changes them.
        /// </summary>
        private bool hideWindow = true;
        private bool executeShell, waitForExit = true;
        private string workingdirectory;
        private bool ignoreStandardError;
        private List<int> expectedReturnValues;

        public ShellOperation(XmlNode configuration, Task task) : base(configuration, task)
        {
        }

        public override BaseOperationResult Execute(Dictionary<string, Stream> fileStreams = null)
        {
            // Only rooted paths are checked for existence here; a bare name such as cmd.exe passes
            // unchecked.
            if (string.IsNullOrWhiteSpace(executablePath) ||
                (Path.IsPathRooted(executablePath) && !File.Exists(executablePath)))
            {
                throw new Exception("Executable path was not defined for operation " + Name);
            }

            BaseOperationResult result = new BaseOperationResult() { StartDate = DateTime.Now };
            int returnCode = 0;

            bool runProcess = true;

            if (checkifAlreadyOpened)
            {
                // Running processes are matched first by the executable's file name without
                // extension, then by whether their main module path starts with the executable's
                // folder; any match prevents a second start.
                Process[] processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(executablePath));
                try
                {
                    foreach (Process process in processes)
                    {
                        // Reading MainModule throws Win32Exception for processes that cannot be
                        // inspected; those are skipped instead of ending the check.
                        try
                        {
                            if (process.MainModule.FileName.StartsWith(Path.GetDirectoryName(executablePath)))
                                runProcess = false;
                        }
                        catch (System.ComponentModel.Win32Exception)
                        {
                        }
                    }
                }
                finally
                {
                    // Every Process object returned by the lookup is disposed, even when the check
                    // throws.
                    foreach (Process process in processes)
                        process.Dispose();
                }
            }

            if (runProcess)
            {
                // Shell.RaiseExceptionOnOutputError is static, so it is switched off only around
                // this call and set back to true in the finally block for later runs.
                if (ignoreStandardError)
                    Shell.RaiseExceptionOnOutputError = false;

                try
                {
                    returnCode = Shell.ExecuteShellCommand(executablePath, arguments, e =>
                     {
                         // Blank output lines are dropped. Error-stream lines are logged when
                         // standard error is ignored; otherwise the first one throws and ends the
                         // operation.
                         if (string.IsNullOrWhiteSpace(e.Message))
                             return;

                         if (e.IsError)
                         {
                             if (ignoreStandardError)
                                 Log.Info(e.Message);
                             else
                                 throw new Exception(e.Message);
                         }
                         else
                         {
                             Log.Info(e.Message);
                         }
                     }, waitForExit, executeShell, this.hideWindow);
                }
                finally
                {
                    Shell.RaiseExceptionOnOutputError = true;
                }

                // Without ExpectedReturnValues only exit code 0 is accepted; any other code throws
                // with the executable and the code in the message.
                if (!expectedReturnValues.Contains(returnCode))
                    throw new Exception(string.Format("Executable {0} returned: {1}", executablePath, returnCode));

                if (this.Assert != null)
                    ProcessAssert();
            }

            result.EndDate = DateTime.Now;

            Log.Info("Operation finished.\n");

            return result;
        }

        private void ProcessAssert()
        {
            // A run that reaches this point reports "true" as its actual result, and the Assert
            // returned by VerifyEquality replaces the current one.
            Assert.ActualResult = "true";
            Assert = SELDANOR.Tasks.RunOperation.RunOperation.VerifyEquality(Assert);
        }

        public override void ReadConfiguration()
        {
            string executable = XmlHelper.GetInnerText(Configuration, "//Executable");
            if (string.IsNullOrWhiteSpace(executable))
                throw new Exception("Please specify the executable to run!");

            string args = XmlHelper.GetInnerText(Configuration, "//Arguments");
            string command = XmlHelper.GetInnerText(Configuration, "//Command");
            this.workingdirectory = XmlHelper.GetInnerText(Configuration, "//WorkingDirectory");

            string ignoreStdError = XmlHelper.GetInnerText(Configuration, "//IgnoreStdError");

            if (!string.IsNullOrWhiteSpace(ignoreStdError))
                ignoreStandardError = Convert.ToBoolean(ignoreStdError);

            // Each [Key] in the arguments, working directory, command and executable is replaced
            // by that parameter's value; for a parameter Env with the value Prod, "run [Env]"
            // becomes "run Prod".
            foreach (var parameter in this.Task.Parameters)
            {
                if (!string.IsNullOrWhiteSpace(args))
                    args = args.Replace("[" + parameter.Key + "]", parameter.Value.Value.ToString());

                if (!string.IsNullOrWhiteSpace(this.workingdirectory))
                    this.workingdirectory = this.workingdirectory.Replace("[" + parameter.Key + "]", parameter.Value.Value.ToString());

                if (!string.IsNullOrWhiteSpace(command))
                    command = command.Replace("[" + parameter.Key + "]", parameter.Value.Value.ToString());

                executable = executable.Replace("[" + parameter.Key + "]", parameter.Value.Value.ToString());
            }

            if (!string.IsNullOrWhiteSpace(this.workingdirectory))
            {
                executablePath = executable;
                // With a working directory, the arguments get a cmd-style suffix: empty args,
                // directory C:\work and command job.bat give " /C cd /d C:\work & job.bat". The
                // Command element is used only on this path.
                arguments = (string.IsNullOrWhiteSpace(args) ? string.Empty : args) + " /C cd /d " + this.workingdirectory + " & " + command;
            }
            else
            {
                executablePath = executable;
                this.arguments = args;
            }

            var checkIfAlreadyOppened = XmlHelper.GetInnerText(Configuration, "//Setting[@Name='CheckIfAlreadyOpened']");
            // Each Setting is applied only when it is present, and its text must parse as a
            // boolean such as true or False.
            if (checkIfAlreadyOppened != null)
                checkifAlreadyOpened = Convert.ToBoolean(checkIfAlreadyOppened);

            var hideWindow = XmlHelper.GetInnerText(Configuration, "//Setting[@Name='HideWindow']");
            if (hideWindow != null)
                this.hideWindow = Convert.ToBoolean(hideWindow);

            var useShellExecute = XmlHelper.GetInnerText(Configuration, "//Setting[@Name='UseShellExecute']");
            if (useShellExecute != null)
                executeShell = Convert.ToBoolean(useShellExecute);

            var waitExit = XmlHelper.GetInnerText(Configuration, "//Setting[@Name='WaitForExit']");
            if (waitExit != null)
                waitForExit = Convert.ToBoolean(waitExit);

            this.expectedReturnValues = new List<int>();
            var ertv = XmlHelper.GetInnerText(Configuration, "//ExpectedReturnValues");

            // ExpectedReturnValues is a comma-separated list, so "0,3" accepts exit codes 0 and 3.
            var ertvItems = string.IsNullOrWhiteSpace(ertv) ? null : ertv.Split(new[] { ',' }).ToList();

            if (ertvItems == null)
                expectedReturnValues.Add(0);
            else
                foreach (var ertvItem in ertvItems)
                    expectedReturnValues.Add(Convert.ToInt32(ertvItem));
        }
    }
}
