/*
 * Builds a downloaded component with MSBuild into its own output folder, and also offers helpers
 * for building a whole solution, updating NuGet packages and running PowerShell installs.
 * BuildComponent first restores NuGet packages. It then rebuilds the whole solution, at most once
 * per solution path per Builder instance unless forced, and builds the single project with MSBuild
 * arguments chosen by component type. After that it sends PDBs to a symbol store, runs unit tests
 * through UnitTester and writes a BUILDOK.txt marker so later calls can skip the work. Every
 * external tool runs through Shell.ExecuteShellCommand, whose per-line callback feeds BuildLogger
 * and the result's log list. BuildLogger passes messages to an optional Output callback and, when
 * ShowLog is on, to the console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELDANOR.Common;
using SELDANOR.ProjectBuilder.Entities;
using SELDANOR.ProjectBuilder.UnitTests;

namespace SELDANOR.ProjectBuilder
{
    #region BuildOptions.cs

    /// <summary>
    /// Settings shared by reference between Builder, its BuildLogger and UnitTester, so when
    /// BuildComponent switches ShowLog off in testing mode, every holder of this instance sees the
    /// change.
    /// </summary>
    public class BuildOptions
    {
        /// <summary>
        /// Executable used for every solution, project and test-project build and for the version
        /// query in GetMSBuildVersion; BuildComponent throws if it is blank.
        /// </summary>
        public string MSBuildPath { get; set; }
        public string MSTestPath { get; set; }
        /// <summary>
        /// Passed as it stands as the NuGet -source value for both restore and update commands.
        /// </summary>
        public string RestoreSources { get; set; }

        /// <summary>
        /// SymStorePath is the symbol tool executable and SymbolsPath the store folder; if either
        /// is blank, AddSymbolsToStore returns without doing anything.
        /// </summary>
        public string SymStorePath { get; set; }
        public string SymbolsPath { get; set; }

        /// <summary>
        /// Read by UnitTester: when true, RunTestProject returns before building the test project.
        /// </summary>
        public bool SkipUnitTests { get; set; }
        public bool ShowLog { get; set; }

        #region Unit tests properties

        /// <summary>
        /// XML namespace bound to the prefix x when searching the .trx file for UnitTestResult
        /// elements; if it doesn't match the file's namespace, no results are found and
        /// RunTestProject throws.
        /// </summary>
        public string MSTestNamespace { get; set; }

        #endregion

        public string VisualStudioVersion { get; set; }
        /// <summary>
        /// Sent as /p:VisualStudioVersion on builds, and parsed as a System.Version when the
        /// MSBuild version query fails, so it then needs at least a major.minor form such as 15.0.
        /// </summary>
        public string MSBuildVersion { get; set; }
        /// <summary>
        /// When true, BuildComponent silences the logger before building.
        /// </summary>
        public bool IsTesting { get; set; }
        
    }

    #endregion

    #region BuildLogger.cs
    /// <summary>
    /// Sends log messages to an optional Output callback, which gets the BuildLogTypes value as an
    /// int, and optionally to the console.
    /// </summary>
    internal class BuildLogger
    {
        public BuildOptions Options { get; }
        public Action<string, int> Output { get; set; }

        public BuildLogger(BuildOptions options)
        {
            Options = options;
        }

        /// <summary>
        /// Blank messages are dropped. The console copy is written only when ShowLog is set and
        /// Logger.Log.OutputToConsole is not.
        /// </summary>
        public void Log(string message, BuildLogTypes type = BuildLogTypes.Info)
        {
            if (string.IsNullOrWhiteSpace(message)) return;

            SendMessage(message, type);

            if (Options.ShowLog && !Logger.Log.OutputToConsole)
            {
                Console.WriteLine(message);
            }
        }

        /// <summary>
        /// The enum is cast to int to fit the Action&lt;string, int&gt; callback; for example
        /// Warning arrives as 4 and Error as 3.
        /// </summary>
        private void SendMessage(string message, BuildLogTypes type)
        {
            if (string.IsNullOrWhiteSpace(message) ||
                Output == null) return;

            Output(message, (int)type);
        }

    }
    #endregion

    /// <summary>
    /// Each instance keeps its own solutionsBuilt record, so reusing one Builder for several
    /// components from the same solution avoids rebuilding that solution each time.
    /// </summary>
    public class Builder
    {
        #region Members

        /// <summary>
        /// Used when a component has no BuildConfiguration, and always by the public BuildSolution
        /// overload.
        /// </summary>
        public const string DefaultBuildConfiguration = "Release";

        /// <summary>
        /// Created in the constructor over the same BuildOptions; the write-only Output property
        /// below assigns straight to it.
        /// </summary>
        private readonly BuildLogger logger;
        //Maps the location of the solutions if they have been built
        private readonly Dictionary<string, bool> solutionsBuilt = new Dictionary<string, bool>();
        #endregion

        #region Public members

        /// <summary>
        /// Root under which GetComponentOutputPath nests the name, branch and version folders, and
        /// under which the public BuildSolution puts its relative output path.
        /// </summary>
        public string OutputDirectory { get; }

        /// <summary>
        /// Set this after construction and before building to receive messages; testing mode in
        /// BuildComponent clears it again.
        /// </summary>
        public Action<string, int> Output
        {
            set { logger.Output = value; }
        }

        public BuildOptions Options { get; }
        public bool IsTesting { get; set; }

        #endregion

        #region Constructor

        public Builder(string outputDirectory, BuildOptions options)
        {
            OutputDirectory = outputDirectory;
            Options = options;

            logger = new BuildLogger(Options);
        }

        #endregion

        #region Public methods

        #region Path construction methods

        /// <summary>
        /// Example: OutputDirectory C:\out, Name Api, Branch null, Version 1.2 gives
        /// C:\out\Api\1.2, because the null branch becomes an empty string, which Path.Combine
        /// skips.
        /// </summary>
        public string GetComponentOutputPath(Component component)
        {
            if (component == null) return null;

            return Path.Combine(OutputDirectory, component.Name, component.Branch ?? string.Empty, component.Version);
        }

        #endregion

        #region Build methods

        /// <summary>
        /// Returns null for a null component or a blank name or project path. Otherwise it returns
        /// a BuildResult whose Succeeded is set only after the project builds and its output folder
        /// holds something. Unit-test failures come out as exceptions thrown by UnitTester, and in
        /// that case no BUILDOK marker is written. force bypasses both the marker and the solution
        /// record; deleteAfter removes the output after a verified build and suppresses the marker;
        /// precompileViews affects only web components.
        /// </summary>
        public BuildResult BuildComponent(Component component, bool force = false, bool deleteAfter = false, bool precompileViews = false)
        {
            if (component == null) return null;

            // This changes the shared options and the logger callback, so the Builder stays silent
            // for all later calls as well.
            if (Options.IsTesting)
            {
                logger.Options.ShowLog = false;
                logger.Output = null;
            }

            var solutionFilePath = Path.Combine(component.DownloadPath, component.Repository.SolutionFileRelativePath);
            var projectFilePath = Path.Combine(component.DownloadPath, component.Repository.ProjectFileRelativePath);
            // Returning null here, as for a null component, tells the caller that no build was
            // attempted, which differs from a BuildResult with Succeeded false.
            if (string.IsNullOrWhiteSpace(projectFilePath) || string.IsNullOrWhiteSpace(component.Name)) return null;

            var outputPath = GetComponentOutputPath(component);

            var buildResult = new BuildResult();

            // Checked before any folder is touched, so a missing MSBuild path throws without
            // deleting earlier output.
            if (string.IsNullOrWhiteSpace(Options.MSBuildPath))
            {
                throw new Exception("MSBuild path is not specified");
            }

            // The marker is the skip signal for later calls and is written only at the very end,
            // after the tests have passed.
            var buildOkPath = Path.Combine(outputPath, "BUILDOK.txt");

            // A skipped result keeps Logs as null, unlike a result from a real build.
            if (!force && File.Exists(buildOkPath))
            {
                logger.Log($"No need to build project {component.Name}. Version {component.Version} was already built.", BuildLogTypes.Info);
                buildResult.OutputPath = outputPath;
                buildResult.SkippedBuild = true;
                buildResult.Succeeded = true;
                return buildResult;
            }

            // Wiping the folder first means files left by an earlier run can't satisfy the
            // emptiness check further down.
            if (Directory.Exists(outputPath))
            {
                Directory.Delete(outputPath, true);
            }
            Directory.CreateDirectory(outputPath);

            buildResult.OutputPath = outputPath;
            buildResult.Logs = new List<string>();

            // A failed restore is only logged as a warning and the build goes on.
            RestorePackages(solutionFilePath);

            #region Build solution

            // Captured by the callbacks of both builds; a line counts when Shell marks it as error
            // output or GetLogTypeFromMessage classifies it as Error.
            bool hasErrors = false;
            int nrErrors = 0;

            string buildConfiguration = string.IsNullOrWhiteSpace(component.BuildConfiguration) ? DefaultBuildConfiguration : component.BuildConfiguration;

            // The solution is rebuilt when this instance has no true entry for the path, or when
            // force is set; a failed build adds no entry, so the next call retries it.
            if ((!solutionsBuilt.ContainsKey(solutionFilePath) || !solutionsBuilt[solutionFilePath]) || force)
            {
                logger.Log("Building solution...", BuildLogTypes.Info);

                var solutionExitCode = BuildSolution(Options.MSBuildPath,
                                solutionFilePath,
                                buildConfiguration,
                                delegate(ShellOutput output)
                                {
                                    if (string.IsNullOrWhiteSpace(output.Message)) return;

                                    var logType = GetLogTypeFromMessage(output.Message);

                                    logger.Log(output.Message, logType);
                                    buildResult.Logs.Add(output.Message);

                                    if (output.IsError || logType == BuildLogTypes.Error)
                                    {
                                        hasErrors = true;
                                        nrErrors++;
                                    }
                                });

                // A non-zero exit or any counted error line stops here with Succeeded still false;
                // the output folder is left empty and no marker is written.
                if (hasErrors || solutionExitCode != 0)
                {
                    logger.Log(nrErrors + " error(s) occured on solution build.", BuildLogTypes.Info);

                    return buildResult;
                }
               

                if (solutionsBuilt.ContainsKey(solutionFilePath))
                {
                    solutionsBuilt[solutionFilePath] = true;
                }
                else
                {
                    solutionsBuilt.Add(solutionFilePath, true);
                }

                logger.Log("Successfully built solution.", BuildLogTypes.Success);
            }
            #endregion

            #region Build project

            var buildProjectCommand = string.Empty;

            // For ComponentTypes.None the command is only the shared suffix appended below.
            switch (component.Type)
            {
                // Web types use the packaging target to copy publishable files into
                // _PackageTempDir, which points at the output folder, instead of setting
                // OutputPath; web.config connection-string parameterization is switched off.
                case ComponentTypes.WebApplication:
                case ComponentTypes.WebService:
                    buildProjectCommand = "\"" + projectFilePath + "\" /t:Build;PipelinePreDeployCopyAllFilesToOneFolder" +
                                                " /p:VisualStudioVersion=" + Options.MSBuildVersion +
                                                " /p:Configuration=" + buildConfiguration +
                                                ";_PackageTempDir=\"" + outputPath + "\"" +
                                                ";AutoParameterizationWebConfigConnectionStrings=false";

                    // Adds view precompilation during that copy step, producing output that is not
                    // updatable.
                    if (precompileViews)
                    {
                        buildProjectCommand += " /p:PrecompileBeforePublish=true;EnableUpdateable=false";
                    }
                    break;

                // Windows services and databases get the same arguments, with the build output
                // sent straight to the output folder through OutputPath.
                case ComponentTypes.WindowsService:
                    buildProjectCommand = "\"" + projectFilePath + "\" /t:Build" +
                                          " /p:Configuration=" + buildConfiguration +
                                          " /p:VisualStudioVersion=" + Options.MSBuildVersion +
                                          " /p:OutputPath=\"" + outputPath + "\"";
                    break;

                case ComponentTypes.Database:
                    buildProjectCommand = "\"" + projectFilePath + "\" /t:Build" +
                                          " /p:Configuration=" + buildConfiguration +
                                          " /p:VisualStudioVersion=" + Options.MSBuildVersion +
                                          " /p:OutputPath=\"" + outputPath + "\"";
                    break;
                
            }

            // /r restores before building, and /clp:ErrorsOnly limits MSBuild's console output to
            // errors.
            buildProjectCommand += " /r /clp:ErrorsOnly";

            if (!Directory.Exists(outputPath))
            {
                Directory.CreateDirectory(outputPath);
            }

            logger.Log("Building project...", BuildLogTypes.Info);

            var exitCode = Shell.ExecuteShellCommand(
                                        Options.MSBuildPath,
                                        buildProjectCommand,
                                        delegate(ShellOutput output)
                                        {
                                            if (string.IsNullOrWhiteSpace(output.Message)) return;

                                            var logType = GetLogTypeFromMessage(output.Message);

                                            logger.Log(output.Message, logType);
                                            buildResult.Logs.Add(output.Message);

                                            if (output.IsError || logType == BuildLogTypes.Error)
                                            {
                                                hasErrors = true;
                                                nrErrors++;
                                            }
                                        });
            // A non-zero exit fails the build even when no line was classified as an error, but it
            // does not add to nrErrors.
            if (exitCode != 0)
            {
                logger.Log("Error at " + buildProjectCommand, BuildLogTypes.Error);
                hasErrors = true;
            }
            if (hasErrors)
            {
                logger.Log(nrErrors + " error(s) occured on build.", BuildLogTypes.Info);

                return buildResult;
            }
            //Check if result folder contains any file: if not the build did not succeed. Probably directory is empty because the _PackageTempDir argument didn't work
            var directoryInfo = new DirectoryInfo(outputPath);
            // Both files and subfolders are checked; if the folder is empty it is deleted and the
            // result is returned with Succeeded false.
            if (!directoryInfo.EnumerateFiles().Any() && !directoryInfo.EnumerateDirectories().Any())
            {
                Directory.Delete(outputPath, true);
                return buildResult;
            }

            // With deleteAfter the artifacts are thrown away after being checked, and the result's
            // OutputPath then names a deleted folder.
            if (deleteAfter)
            {
                Directory.Delete(outputPath, true);
            }

            buildResult.Succeeded = true;

            //Add symbols to symbols store
            var outputDirectoryPath = new FileInfo(projectFilePath).Directory.FullName;
            // Passes the project's own folder rather than the build output, because
            // AddSymbolsToStore looks for PDBs in its obj subfolder; the component name becomes
            // the /t value.
            AddSymbolsToStore(outputDirectoryPath, component.Version, component.Name);

            logger.Log($"Successfully built project {component.Name}", BuildLogTypes.Success);
            #endregion

            #region Run unit tests
            // Succeeded is true here, so the tests run unless UnitTester's own checks skip them; a
            // failed test throws out of BuildComponent.
            if (buildResult.Succeeded)
            {
                new UnitTester().RunTestProject(buildResult, component, buildConfiguration, Options, logger.Output);
            }

            if (!deleteAfter) // make sure we don't leave Build OK file if the build result folder was deleted by a previous flag
            {
                File.WriteAllText(buildOkPath, "OK");
            }


            #endregion

            return buildResult;
        }

        /// <summary>
        /// Case-insensitive keyword match in which error outranks warning. The error word needs a
        /// space on both sides, so "Foo.cs(3,5): error XY: msg" is Error, while "Build: 0 error(s),
        /// 1 warning" is only Warning.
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

        /// <summary>
        /// Uses Rebuild, so every project is compiled afresh; /restore runs a restore pass first
        /// and /m allows projects to build in parallel. When outputPath is given, it overrides the
        /// OutputPath of every project.
        /// </summary>
        private int BuildSolution(string msBuildPath, string solutionPath, string configuration, Action<ShellOutput> progress, string outputPath = null)
        {
            var buildSolutionCommand = string.Format("\"{0}\" /t:Rebuild /restore /p:Configuration={1} /p:VisualStudioVersion={2}",
                                                     solutionPath,
                                                     configuration,
                                                     Options.MSBuildVersion);
            if (outputPath != null)
            {
                buildSolutionCommand += " /p:OutputPath=\"" + outputPath + "\"";
            }
            buildSolutionCommand += " /m /clp:ErrorsOnly";

            return Shell.ExecuteShellCommand(
                    msBuildPath,
                    buildSolutionCommand,
                    progress);
        }

        /// <summary>
        /// Best effort: missing settings or a missing obj folder return quietly, and any exception
        /// goes to the shared Logger instead of failing the build. The obj PDBs are added
        /// recursively (/r), with the component version as /v.
        /// </summary>
        private void AddSymbolsToStore(string pathToProject, string version, string storeName)
        {
            if(string.IsNullOrWhiteSpace(Options.SymStorePath) || string.IsNullOrWhiteSpace(Options.SymbolsPath)) return;

            try
            {
                // Creates the store folder if needed; CreateDirectory does nothing when the folder
                // already exists.
                Directory.CreateDirectory(Options.SymbolsPath);

                var pdbFolder = Path.Combine(pathToProject, "obj");
                if (!Directory.Exists(pdbFolder)) return;

                logger.Log("Adding symbols to symbols store...", BuildLogTypes.Info);

                var symStoreCommand = string.Format("add /f \"{0}\\*.pdb\" /s \"{1}\" /t \"" + storeName + "\" /v \"{2}\" /r /o", pdbFolder, Options.SymbolsPath, version);

                Shell.ExecuteShellCommand(Options.SymStorePath, symStoreCommand,
                    delegate (ShellOutput output)
                    {
                        logger.Log(output.Message, BuildLogTypes.Info);
                    });

                logger.Log("Successfully added symbols to symbols store.", BuildLogTypes.Success);
            }
            catch(Exception exception)
            {
                Logger.Log.Error(exception);
            }
        }

        /// <summary>
        /// Runs nuget restore on the solution with the configured source and the detected MSBuild
        /// version. An exception from the nuget call becomes exit code -1 and a warning, so the
        /// caller keeps going.
        /// </summary>
        private void RestorePackages(string pathToSolutionFile)
        {
            if (string.IsNullOrWhiteSpace(pathToSolutionFile)) return;

            logger.Log("Restoring packages...", BuildLogTypes.Info);


            // Formatted as major.minor, for example 16.0; a default Version() that no output line
            // replaced is sent as 0.0.
            var msBuildVersion = GetMSBuildVersion();

            var nugetCommand = $"restore \"{pathToSolutionFile}\" -source \"{Options.RestoreSources}\" -MSBuildVersion \"{msBuildVersion}\"";
            int exitCode;
            try
            {
                exitCode = Shell.ExecuteShellCommand("nuget",
                            nugetCommand,
                            delegate(ShellOutput output)
                            {
                                logger.Log(output.Message, BuildLogTypes.Info);
                            });
            }
            catch (Exception exception) // Shell throws on any standard-error text
            {
                logger.Log(exception.Message, BuildLogTypes.Warning);
                exitCode = -1;
            }

            if (exitCode == 0)
            {
                logger.Log("Successfully restored packages.", BuildLogTypes.Success);
            }
            else
            {
                logger.Log("Couldn't restore some package.", BuildLogTypes.Warning);
            }
        }

        /// <summary>
        /// Builds a whole solution into OutputDirectory joined with solutionRelativePath, using the
        /// default configuration. Success is judged by the exit code or by an error count parsed
        /// from the log; on failure the output folder is deleted and only log lines containing "
        /// error " are returned.
        /// </summary>
        public SolutionActionResult BuildSolution(string solutionFileName, string solutionFullPath, string solutionRelativePath)
        {
            var result = new SolutionActionResult();
            var outputPath = Path.Combine(OutputDirectory, solutionRelativePath);
           
            if (!Directory.Exists(outputPath))
            {
                Directory.CreateDirectory(outputPath);
            }

            //Build solution
            var pathToSolutionFile = Path.Combine(solutionFullPath, solutionFileName);

            RestorePackages(pathToSolutionFile);

            result.Logs = new List<string>();
            var buildlogs = new List<string>();

            var exitCode = BuildSolution(Options.MSBuildPath,
                pathToSolutionFile,
                DefaultBuildConfiguration,
                delegate(ShellOutput output)
                {
                    if (string.IsNullOrWhiteSpace(output.Message)) return;

                    // Only lines classified as errors reach the console, but every non-blank line
                    // is kept for the count parsing below.
                    if (GetLogTypeFromMessage(output.Message) == BuildLogTypes.Error)
                    {
                        Console.WriteLine(output.Message);
                    }

                    buildlogs.Add(output.Message);
                }, outputPath);

            // Reads the second-to-last line, expected to be MSBuild's summary such as "    3
            // Error(s)", which becomes "3"; with fewer than two lines or any other text the parse
            // fails and only the exit code decides.
            var nrOferrors = buildlogs.Count < 2 ? string.Empty : buildlogs[buildlogs.Count - 2].Replace("Error(s)", string.Empty).Trim();

            int errors = 0;
            bool parsed = int.TryParse(nrOferrors, out errors);
            if ((parsed && errors > 0) || exitCode != 0) // /clp:ErrorsOnly leaves out the "Error(s)" summary
            {
                // On failure the whole output folder is removed, including anything an earlier
                // build left there.
                Directory.Delete(outputPath, true);
                foreach (var log in buildlogs) //Add outputs containing the error
                {
                    if (log.ToLower().Contains(" error "))
                    {
                        result.Logs.Add(log);
                    }
                }

                result.Succeeded = false;
                return result;
            }

            result.Succeeded = true;

            return result;
        }

        /// <summary>
        /// Expects arguments to be a complete nuget command line, to which it appends the
        /// configured source, overwrite on file conflict and a repository path of
        /// solutionPath\packages, and it restores before running it. Blank arguments return an
        /// "Argument error" result without running anything. Logs start with the final argument
        /// string, followed by every output line, blank ones included.
        /// </summary>
        public SolutionActionResult UpdatePackages(string arguments, string pathToSolutionFile, string solutionPath)
        {
            var result = new SolutionActionResult();
            result.Logs = new List<string>();

            if (string.IsNullOrWhiteSpace(arguments))
            {
                result.Logs.Add("Argument error");
                result.Succeeded = false;
                return result;
            }
            //Add default sources folder to arguments
            arguments += " -source \"" + Options.RestoreSources + "\" -FileConflictAction overwrite -RepositoryPath \"" + Path.Combine(solutionPath, "packages") + "\"";

            result.Logs.Add(arguments);
           
            RestorePackages(pathToSolutionFile); // this will (re)install packages missing according to storepath
            
            var exitCode = Shell.ExecuteShellCommand("nuget", arguments,
                            delegate(ShellOutput output)
                            {
                                result.Logs.Add(output.Message);
                            });

            // On failure the full argument string is also written to the shared Logger as an
            // error.
            if (exitCode == 0)
            {
                result.Succeeded = true;
            }
            else
            {
                result.Succeeded = false;
                Logger.Log.Error(arguments);
            }

            return result;
        }

        /// <summary>
        /// Runs powershell.exe with the caller's arguments as they are; success means exit code 0,
        /// and Logs collect every output line. Exceptions from Shell are not caught here.
        /// </summary>
        public SolutionActionResult TryInstallPackage(string arguments)
        {
            var result = new SolutionActionResult();
            result.Logs = new List<string>();

            var exitCode = Shell.ExecuteShellCommand("powershell.exe", arguments,
                            delegate(ShellOutput output)
                            {
                                result.Logs.Add(output.Message);
                            });

            if (exitCode == 0)
            {
                result.Succeeded = true;
            }
            else
            {
                result.Succeeded = false;
            }

            return result;
        }

        /// <summary>
        /// Asks MSBuild for its version and keeps only major.minor, so output "16.11.2.50704"
        /// becomes 16.11. Each output line overwrites the value, so the last one wins, and if no
        /// line arrives the result is 0.0. A line that doesn't parse as a Version throws; if that
        /// exception reaches this method, the configured MSBuildVersion is parsed instead.
        /// </summary>
        private Version GetMSBuildVersion()
        {
            try
            {
                var version = new Version();
                Shell.ExecuteShellCommand(
                    Options.MSBuildPath,
                    "/ver /nologo",
                    delegate(ShellOutput output)
                    {
                        var localVersion = new Version(output.Message);
                        version = new Version(localVersion.Major, localVersion.Minor);
                    });
                return version;
            }
            catch (Exception exception)
            {
                Logger.Log.Error(exception);
                return new Version(Options.MSBuildVersion);
            }
        }
        #endregion

        #endregion

    }
}
