/*
 * Starts a process with both output streams redirected and waits for it to finish. Stdout, stderr,
 * the exit code, or any start failure go into a TestResult instead of being thrown. RunUnitTests
 * only points this at the configured MSTest executable.
 */
using System;
using System.Diagnostics;
using SELDANOR.Common;

namespace SELDANOR.Tasks.RunOperation
{
    /// <summary>
    /// Runs a program (or MSTest over a test assembly) and collects its output.
    /// </summary>
    public static class RunApplication
    {
        public static TestResult RunExecutable(string path, RunType type, string arguments = null, string workingDirectory = null, bool createNoWindow = false)
        {
            var result = new TestResult();
            try
            {
                // UseShellExecute must be false for stream redirection to work.
                var info = new ProcessStartInfo(path, arguments ?? string.Empty)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = createNoWindow
                };
                if (!string.IsNullOrWhiteSpace(workingDirectory))
                {
                    info.WorkingDirectory = workingDirectory;
                }

                using (var process = Process.Start(info))
                {
                    // Stderr is drained in the background while stdout is read to its end. Reading
                    // them one after the other could stall once the child fills the unread pipe.
                    var error = process.StandardError.ReadToEndAsync();
                    result.Output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    result.Error = error.Result;
                    result.ExitCode = process.ExitCode;
                }
            }
            catch (Exception ex)
            {
                // On failure ExitCode keeps its default of 0, so callers must check Exception as
                // well.
                result.Exception = ex;
            }
            return result;
        }

        public static TestResult RunUnitTests(string path)
        {
            if (string.IsNullOrWhiteSpace(Constants.Config.MSTestPath))
            {
                return new TestResult { Exception = new HandledException("TESTER:MSTestPath is not configured.") };
            }
            // The container path is quoted so that a path with spaces reaches MSTest as one
            // argument.
            return RunExecutable(Constants.Config.MSTestPath, RunType.UnitTest, "/testcontainer:\"" + path + "\"", null, true);
        }
    }
}
