/*
 * Builds a component's test project, runs it with MSTest into a .trx file named by time, and reads
 * that file to decide whether every test passed. Builder calls RunTestProject after a successful
 * project build. Build and test output is added to the BuildResult logs, and failure is signalled
 * by throwing HandledException rather than through a return value. Result and Outcome hold each
 * parsed test verdict, while RunTest is a separate helper that runs named tests from an assembly
 * already built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using SELDANOR.Common;
using SELDANOR.ProjectBuilder.Entities;
using SELDANOR.ProjectBuilder.UnitTests;

namespace SELDANOR.ProjectBuilder.UnitTests
{
    /// <summary>
    /// One parsed UnitTestResult element: its testName attribute and the mapped outcome.
    /// </summary>
    public class Result
    {
        public string Name { get; set; }
        public Outcome Outcome { get; set; }
    }
}

namespace SELDANOR.ProjectBuilder
{
    public class UnitTester
    {
        public void RunTestProject(BuildResult buildResult, Component component, string buildConfiguration, BuildOptions options, Action<string, int> output = null)
        {
            // A new logger over the same options, connected to the caller's callback, which
            // Builder passes as its own Output.
            var logger = new BuildLogger(options) { Output = output };
            //Don't run unit tests if none was selected or component is null or no test project was selected
            if (options.SkipUnitTests ||
                component == null ||
                component.Repository == null ||
                string.IsNullOrWhiteSpace(component.Repository.TestProjectFileRelativePath)) return;

            logger.Log("Running unit tests...", BuildLogTypes.Info);

            // Covers callers that pass a result with no log list; Builder itself fills Logs before
            // calling.
            if (buildResult.Logs == null)
            {
                buildResult.Logs = new List<string>();
            }

            var testProjectFilePath = Path.Combine(component.DownloadPath, component.Repository.TestProjectFileRelativePath);
            var file = new FileInfo(testProjectFilePath);
            // The test project builds into its own bin\<configuration> folder, which is also where
            // the DLL path below is read from.
            var outputPath = Path.Combine(file.DirectoryName, "bin", buildConfiguration);
            //Build unit test project
            var buildProjectCommand = "\"" + testProjectFilePath + "\" /t:Build /p:Configuration=" + buildConfiguration + " /p:VisualStudioVersion=12.0 /p:OutputPath=\"" + outputPath + "\"";

            // Only the exit code decides failure here; error lines are logged but not counted.
            var exitCode = Shell.ExecuteShellCommand(
                        options.MSBuildPath,
                        buildProjectCommand,
                        delegate(ShellOutput output)
                        {
                            if (string.IsNullOrWhiteSpace(output.Message)) return;

                            var logType = GetLogTypeFromMessage(output.Message);

                            logger.Log(output.Message, logType);
                            buildResult.Logs.Add(output.Message);
                        });
            if (exitCode != 0)
            {
                throw new HandledException("Unit test project build failed: " + testProjectFilePath);
            }

            //Run tests
            //resultFilePath format: {yyyyMMdd}_{HHmm}.trx
            var dllFilePath = Path.Combine(file.DirectoryName, "bin", buildConfiguration, file.Name.Replace(file.Extension, ".dll"));
            // Names have minute precision, so two runs within the same minute share a file name;
            // the older file is deleted below before the new run.
            var dateFormat = "yyyyMMdd_HHmm";
            var resultFile = DateTime.Now.ToString(dateFormat) + ".trx";
            var resultDirectory = Path.Combine(new FileInfo(options.MSTestPath).DirectoryName, "TestResults");
            if (!Directory.Exists(resultDirectory)) Directory.CreateDirectory(resultDirectory);

            var resultFilePath = Path.Combine(resultDirectory, resultFile);

            if (File.Exists(resultFilePath))
            {
                File.Delete(resultFilePath);
            }

            buildProjectCommand = "/testcontainer:\"" + dllFilePath + "\"" +
            " /resultsfile:\"" + Path.Combine("TestResults", resultFile) + "\"";

            // MSTest's exit code is ignored; pass or fail is read from the results file instead.
            Shell.ExecuteShellCommand(options.MSTestPath, buildProjectCommand,
                   delegate(ShellOutput output)
                   {
                       if (string.IsNullOrWhiteSpace(output.Message)) return;

                       var logType = GetLogTypeFromMessage(output.Message);

                       logger.Log(output.Message, logType);
                       buildResult.Logs.Add(output.Message);
                   });

            var unitTestResults = GetUnitTestResults(resultFilePath, options);
            // No UnitTestResult elements, which includes a namespace mismatch, means null and a
            // thrown HandledException; a single Failed entry throws as well.
            if (unitTestResults == null)
            {
                throw new HandledException("No unit test results found. Result file path: " + resultFilePath);
            }
            else
            {
                //If some test failed, throw exception: build will fail
                if (unitTestResults.Any(el => el.Outcome == Outcome.Failed))
                {
                    throw new HandledException("At least one unit test failed. Result file path: " + resultFilePath);
                }
            }
            logger.Log("All unit tests passed.", BuildLogTypes.Success);
        }

        /// <summary>
        /// Runs only the tests named in testsToRun against an existing DLL; nothing is built or
        /// parsed, and the exit code is discarded.
        /// </summary>
        public void RunTest(string msTestPath, string dllFilePath, string testsToRun, Action<ShellOutput> progress = null)
        {
            //Run tests
            var buildProjectCommand = "/testcontainer:\"" + dllFilePath + "\"" + " /test:\"" + testsToRun + "\"";

            Shell.ExecuteShellCommand(msTestPath, buildProjectCommand, progress);
        }

        /// <summary>
        /// Throws on a blank path or a missing file, and returns null rather than an empty list
        /// when there are no UnitTestResult elements, which RunTestProject treats as a failure.
        /// </summary>
        private List<Result> GetUnitTestResults(string resultFilePath, BuildOptions options)
        {
            if (string.IsNullOrWhiteSpace(resultFilePath)) throw new ArgumentNullException(nameof(resultFilePath));

            if (!File.Exists(resultFilePath)) throw new FileNotFoundException(resultFilePath);

            var xmlDocument = new XmlDocument();
            // A null resolver stops the loader from fetching external DTDs or entities the file
            // refers to.
            xmlDocument.XmlResolver = null;

            xmlDocument.Load(resultFilePath);

            var namespaceManager = new XmlNamespaceManager(xmlDocument.NameTable);
            namespaceManager.AddNamespace("x", options.MSTestNamespace);

            var nodes = xmlDocument.DocumentElement.SelectNodes("//x:UnitTestResult", namespaceManager);

            if (nodes == null || nodes.Count == 0) return null;

            List<Result> results = null;
            foreach (XmlNode node in nodes)
            {
                var result = new Result();
                // Indexing a missing attribute gives null, so an element without testName or
                // outcome throws NullReferenceException.
                result.Name = node.Attributes["testName"].Value;
                // The comparison ignores case, so "passed" also counts as passed; any other value,
                // such as NotExecuted or Inconclusive, counts as Failed.
                result.Outcome = node.Attributes["outcome"].Value.Equals("Passed", StringComparison.InvariantCultureIgnoreCase) ? Outcome.Passed : Outcome.Failed;
                if (results == null)
                {
                    results = new List<Result>();
                }

                results.Add(result);
            }

            return results;
        }

        /// <summary>
        /// Same rule as Builder's copy: error outranks warning, and the error word needs a space on
        /// both sides.
        /// </summary>
        private static BuildLogTypes GetLogTypeFromMessage(string output)
        {
            var logType = BuildLogTypes.Info;
            //Check for warning and error words
            if (output.ToLower().Contains("warning"))
            {
                logType = BuildLogTypes.Warning;
            }

            if (output.ToLower().Contains(" error "))
            {
                logType = BuildLogTypes.Error;
            }

            return logType;
        }
    }
}
