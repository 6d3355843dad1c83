/*
 * Plain stand-in for the EDMX updater (old namespace RS.Data.EdmxUpdater) that the task engine's UpdateEdmx operation
 * calls: regenerating a Visual Studio project's EDMX from a SQL Server schema is a tool of its own that no folder holds
 * and no served package does. The stand-in takes the options, finds the project's .edmx and reports what it would
 * update, then refuses: it changes no file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SELDANOR.Data.EdmxUpdater
{
    public class EdmxOptions
    {
        public static EdmxOptions Default => new EdmxOptions { AddAllTables = true, MandatoryFunctions = new List<string>() };

        public Dictionary<string, string> NamesToReplace { get; set; }
        public string NamespacePrefix { get; set; }
        public bool AddAllTables { get; set; }
        public List<string> MandatoryFunctions { get; set; }
    }

    public class EdmxUpdateEngine
    {
        private readonly EdmxOptions options;

        public EdmxUpdateEngine(EdmxOptions options) { this.options = options; }

        public Action<string> Output { get; set; }

        public void Initialize(string projectPath, string entitiesNamespace, string connectionString, string relativePath)
        {
            var folder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(projectPath)) ?? "", relativePath ?? "");
            var edmx = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.edmx").FirstOrDefault() : null;
            Output?.Invoke($"EDMX {edmx ?? "(none found in " + folder + ")"}, namespace {entitiesNamespace}, prefix {options.NamespacePrefix}");
            throw new NotSupportedException("EDMX regeneration from a SQL Server schema is not available in this build.");
        }
    }
}
