/*
 * Builds one project of a solution with Builder, pointing its MSBuild and SymStore paths at a
 * stubs folder found by walking up from the executable's folder. The output folder is always the
 * last argument, and the symbols path is set inside it. The result's Succeeded flag decides both
 * the printed line and the exit code.
 */
using System;
using System.IO;
using SELDANOR.ProjectBuilder;
using SELDANOR.ProjectBuilder.Entities;

// Builds one component of a solution with SELDANOR.ProjectBuilder and the tools of stubs/:
//   mono ProjectBuilder.exe <solution folder> <solution file> <project file> [test project file] <output folder>
// e.g. with the tests' fixture:
//   mono ProjectBuilder.exe tests/SELDANOR.Builder.Tests/Fixture Tiny.sln App/App.csproj App.Tests/App.Tests.csproj /tmp/out
public static class Program
{
    public static int Main(string[] args)
    {
        // With exactly 4 arguments there is no test project; with 5 or more, args[3] is the test
        // project and the last argument is the output folder.
        if (args.Length < 4)
        {
            Console.WriteLine("usage: ProjectBuilder <solution folder> <solution file> <project file> [test project file] <output folder>");
            return 1;
        }
        var stubs = Path.Combine(FindRoot(), "stubs");
        // For example, with 5 arguments the output folder is args[4].
        var builder = new Builder(Path.GetFullPath(args[args.Length - 1]), new BuildOptions
        {
            MSBuildPath = Path.Combine(stubs, "MSBuild", "msbuild"),
            MSTestPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MsTest.exe"),
            MSTestNamespace = "http://microsoft.com/schemas/VisualStudio/TeamTest/2010",
            SymStorePath = Path.Combine(stubs, "SymStore", "symstore"),
            SymbolsPath = Path.Combine(Path.GetFullPath(args[args.Length - 1]), "symbols"),
            MSBuildVersion = "17.0",
            ShowLog = true
        });

        // The component's name is the project file name without its extension, so App/App.csproj
        // gives "App"; force: true is passed along with it.
        var result = builder.BuildComponent(new Component
        {
            Name = Path.GetFileNameWithoutExtension(args[2]),
            Version = "1.0.0",
            Type = ComponentTypes.WindowsService,
            DownloadPath = Path.GetFullPath(args[0]),
            Repository = new ComponentRepository
            {
                SolutionFileRelativePath = args[1],
                ProjectFileRelativePath = args[2],
                TestProjectFileRelativePath = args.Length > 4 ? args[3] : null
            }
        }, force: true);
        Console.WriteLine(result.Succeeded ? "Built into " + result.OutputPath : "Build failed");
        return result.Succeeded ? 0 : 1;
    }

    /// <summary>
    /// Climbs parent folders until one holds stubs/MSBuild. If the filesystem root is passed
    /// without a match, dir becomes null and the next loop check throws.
    /// </summary>
    static string FindRoot()
    {
        var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "MSBuild"))) dir = dir.Parent;
        return dir.FullName;
    }
}
