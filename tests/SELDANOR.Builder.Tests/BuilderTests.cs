/*
 * Runs the real build pipeline end to end on a tiny solution. Prepare copies the Fixture sources
 * into a fresh temp tree and puts the test-runner executable in a tools folder of its own. It then
 * pairs a Builder writing to work/out with a WindowsService component that points at the copied
 * solution. One test expects success, a passed-test log line, a symbol store entry and a skipped
 * second build. The other adds a failing test and expects a HandledException with no BUILDOK
 * marker left behind.
 */
using System;
using System.IO;
using System.Linq;
using SELDANOR.Common;
using SELDANOR.ProjectBuilder;
using SELDANOR.ProjectBuilder.Entities;
using Xunit;

namespace SELDANOR.Builder.Tests
{
    /// <summary>
    /// Builds Fixture/ (a console app and its MSTest project) through Builder.BuildComponent with the tools the settings
    /// point at: stubs/MSBuild (dotnet msbuild), Debian's nuget, stubs/MsTest and stubs/SymStore.
    /// </summary>
    public class BuilderTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own work root holding src, tools, symbols, packages and out,
        /// so runs never see each other's files.
        /// </summary>
        readonly string work = Path.Combine(Path.GetTempPath(), "builder_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Cleanup errors are ignored, so a file still held by a build tool cannot fail a test
            // that passed.
            try { Directory.Delete(work, true); } catch (IOException) { }
        }

        static string RepoRoot()
        {
            // Walks up from the test binaries until it reaches a folder that contains
            // stubs/MSBuild, which marks the repository root.
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "MSBuild"))) dir = dir.Parent;
            return dir.FullName;
        }

        (ProjectBuilder.Builder builder, Component component) Prepare()
        {
            var root = RepoRoot();
            var source = Path.Combine(work, "src");
            foreach (var file in Directory.GetFiles(Path.Combine(root, "tests", "SELDANOR.Builder.Tests", "Fixture"), "*", SearchOption.AllDirectories))
            {
                // The offset of 8 skips "Fixture" and the separator after it, so
                // Fixture/App/Program.cs lands at src/App/Program.cs.
                var target = Path.Combine(source, file.Substring(file.IndexOf("Fixture", StringComparison.Ordinal) + 8));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // The mstest stand-in writes TestResults next to itself, so it gets a folder of its own.
            Directory.CreateDirectory(Path.Combine(work, "tools"));
            // The executable is taken from the test output folder, not from the repository.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MsTest.exe"), Path.Combine(work, "tools", "MsTest.exe"));

            var options = new BuildOptions
            {
                MSBuildPath = Path.Combine(root, "stubs", "MSBuild", "msbuild"),
                MSTestPath = Path.Combine(work, "tools", "MsTest.exe"),
                MSTestNamespace = "http://microsoft.com/schemas/VisualStudio/TeamTest/2010",
                SymStorePath = Path.Combine(root, "stubs", "SymStore", "symstore"),
                SymbolsPath = Path.Combine(work, "symbols"),
                RestoreSources = Path.Combine(work, "packages"),
                MSBuildVersion = "17.0"
            };
            var component = new Component
            {
                Name = "App",
                Version = "1.0.0",
                Type = ComponentTypes.WindowsService,
                DownloadPath = source,
                Repository = new ComponentRepository
                {
                    SolutionFileRelativePath = "Tiny.sln",
                    ProjectFileRelativePath = Path.Combine("App", "App.csproj"),
                    TestProjectFileRelativePath = Path.Combine("App.Tests", "App.Tests.csproj")
                }
            };
            // The builder writes under work/out; result.OutputPath and GetComponentOutputPath are
            // read back in the tests.
            return (new ProjectBuilder.Builder(Path.Combine(work, "out"), options), component);
        }

        [Fact]
        public void BuildComponent_BuildsTestsAndStoresSymbols()
        {
            var (builder, component) = Prepare();

            var result = builder.BuildComponent(component);

            // The build logs serve as the assertion message, so a failure shows what the tools
            // printed.
            Assert.True(result.Succeeded, string.Join(Environment.NewLine, result.Logs));
            Assert.True(File.Exists(Path.Combine(result.OutputPath, "App.exe")));
            Assert.True(File.Exists(Path.Combine(result.OutputPath, "BUILDOK.txt")));
            Assert.Contains("Passed      ProgramTests.AddsTwoNumbers", result.Logs);
            // The symbol store is expected to hold a folder named after the pdb.
            Assert.True(Directory.Exists(Path.Combine(work, "symbols", "App.pdb")));

            // Building the unchanged component again in the same work folder must be skipped.
            Assert.True(builder.BuildComponent(component).SkippedBuild);
        }

        [Fact]
        public void BuildComponent_FailingUnitTest_FailsAndLeavesNoBuildOkMarker()
        {
            var (builder, component) = Prepare();
            // The added test asserts that Add(1, 2) equals 4, which fails because Add returns 3,
            // so the test step is what breaks the build.
            File.WriteAllText(Path.Combine(component.DownloadPath, "App.Tests", "FailingTests.cs"),
                "using Microsoft.VisualStudio.TestTools.UnitTesting; [TestClass] public class FailingTests { [TestMethod] public void Fails() { Assert.AreEqual(4, Program.Add(1, 2)); } }");

            var exception = Assert.Throws<HandledException>(() => builder.BuildComponent(component));

            Assert.StartsWith("At least one unit test failed", exception.Message);

            // The marker must be absent after the failed test run.
            Assert.False(File.Exists(Path.Combine(builder.GetComponentOutputPath(component), "BUILDOK.txt")));
        }
    }
}
