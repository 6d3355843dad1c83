/*
 * Starts an external program and, when told to wait, passes each non-empty standard-output line to
 * the progress callback, then reads all of standard error and returns the exit code. Without shell
 * execution the output is redirected and read on the calling thread; with it nothing is read and
 * only the exit code comes back. The shared static flag decides whether any standard-error text
 * becomes an exception.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace SELDANOR.Common
{
    public class Shell
    {
        /// <summary>
        /// It is static and public, so a change applies to every later call in the process.
        /// </summary>
        public static bool RaiseExceptionOnOutputError = true;

        /// <summary>
        /// http://www.c-sharpcorner.com/UploadFile/8eb1ce/async-programming-using-C-Sharp/
        /// </summary>
        /// <param name="program"></param>
        /// <param name="arguments"></param>
        /// <param name="progress"></param>
        /// <param name="waitForExit"></param>
        /// <returns></returns>
        public static int ExecuteShellCommand(string program, string arguments, Action<ShellOutput> progress = null, bool waitForExit = true, bool useShellExecute = false, bool hideWindow = true, bool runas = false)
        {
            ProcessStartInfo processStartInfo = new ProcessStartInfo(program, arguments);
            // Redirection requires UseShellExecute to be false, so both settings follow the
            // negated flag.
            processStartInfo.RedirectStandardOutput = !useShellExecute;
            processStartInfo.RedirectStandardError = !useShellExecute;
            processStartInfo.WindowStyle = hideWindow ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal;
            processStartInfo.UseShellExecute = useShellExecute;
            // Runs the program from its own folder; a bare program name resolves against the
            // current directory.
            processStartInfo.WorkingDirectory = new FileInfo(program).DirectoryName;
            processStartInfo.CreateNoWindow = true;
            
            if (runas)
            {
                // The runas verb takes effect only through shell execution, so pair runas with
                // useShellExecute.
                processStartInfo.Verb = "runas";
            }

            Process process = Process.Start(processStartInfo);

            // Returns 0 right after the start, before any output is read, so this 0 says nothing
            // about the outcome.
            if (!waitForExit)
            {
                return 0;
            }

            if (!useShellExecute)
            {
                // Standard error is drained in the background, so a child filling that pipe
                // cannot block while standard output is read.
                var errorText = process.StandardError.ReadToEndAsync();
                while (!process.StandardOutput.EndOfStream)
                {
                    var pOut = process.StandardOutput.ReadLine();

                    if (!string.IsNullOrEmpty(pOut) && progress != null)
                    {
                        progress(new ShellOutput(pOut));
                    }
                }

                using (StreamReader reader = process.StandardError)
                {
                    string result = errorText.Result;

                    if (!string.IsNullOrEmpty(result))
                    {
                        if (progress != null)
                        {
                            progress(new ShellOutput(result, true));
                        }

                        // Throws with the error text before WaitForExit, so the exit code is lost.
                        // With the flag set to false, the code is returned and errors arrive only
                        // through progress.
                        if (RaiseExceptionOnOutputError)
                        {
                            throw new Exception(result);
                        }
                    }
                }
            }

            process.WaitForExit();
            return process.ExitCode;
        }
    }

    public class ShellOutput
    {
        public ShellOutput(string message = null, bool isError = false)
        {
            Message = message;
            IsError = isError;
        }

        public string Message { get; set; }

        public bool IsError { get; set; }
    }
}
