/*
 * Runs one Test operation on a shell script that prints an error line. The test expects the
 * operation's Assert to be FAILED, with an ActualResult link whose trailing GUID is the Id of a
 * TestResults row holding the script's output. The script name is unique per instance, and Dispose
 * deletes it.
 */
using System;
using System.IO;
using System.Linq;
using SELDANOR.Data;
using SELDANOR.Tasks.Tester.DAL;
using Xunit;

namespace SELDANOR.Tasks.Tests
{
    /// <summary>
    /// The Test operation runs a program and keeps its output in the Projects database (MariaDB on 127.0.0.1).
    /// </summary>
    public class TestOperationTests : IDisposable
    {
        private readonly string script = Path.Combine(Path.GetTempPath(), "seldanor-test-" + Guid.NewGuid().ToString("N") + ".sh");

        public void Dispose()
        {
            File.Delete(script);
        }

        [Fact]
        public void FailedProgramOutputIsStoredAndLinkedFromTheAssert()
        {
            File.WriteAllText(script, "#!/bin/sh\necho Error: boom\n");
            // The operation runs the script as the program, so it needs the execute bit;
            // WaitForExit makes sure the mode has changed before the task starts.
            System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();

            var runner = new TaskRunner();
            var task = runner.Run(runner.GetTask("<Task><Parameters/><Operations><Operation Name=\"smoke\" Type=\"Test\">" +
                "<TestType>Console</TestType><Path>" + script + "</Path></Operation></Operations></Task>", new ConnectionData()));

            var assert = task.Operations[0].Assert;
            Assert.Equal(RunOperation.Status.FAILED, assert.Status);
            Assert.StartsWith("http://127.0.0.1/TestResults/", assert.ActualResult);
            // Cutting off the fixed prefix leaves only the GUID used to look up the stored row;
            // Guid.Parse throws if anything else follows it.
            var id = Guid.Parse(assert.ActualResult.Substring("http://127.0.0.1/TestResults/".Length));
            using (var db = new ProjectsEntities())
            {
                Assert.Contains("Error: boom", db.TestResults.Single(r => r.Id == id).Content);
            }
        }
    }
}
