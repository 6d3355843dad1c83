/*
 * One buildable unit: name, branch and version make up its output path, DownloadPath is the root
 * for the repository's relative paths, and Type picks the MSBuild arguments.
 */
namespace SELDANOR.ProjectBuilder.Entities
{
    public class Component
    {
        public string Name { get; set; }
        public string Version { get; set; }

        public string DownloadPath { get; set; }
        public ComponentTypes Type { get; set; }

        public ComponentRepository Repository { get; set; }

        public string BuildConfiguration { get; set; }

        public string Branch { get; set; }

        public bool SkipBuild { get; set; }

    }
}
