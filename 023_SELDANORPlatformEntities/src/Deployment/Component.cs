/*
 * Describes one deployable component: identity and type, deploy location, current and target
 * versions, package location, settings, configuration files, databases to run, order, blocking and
 * build flags, and known versions. PackageFilePath is the only computed member, and it is built
 * from PackagePath and PackageName.
 */
namespace SELDANOR.Platform.Entities.Deployment
{
    using SELDANOR.Data;
    using System;
    using System.Collections.Generic;
    using System.IO;

    public class Component
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string DeployName { get; set; }
        public string DeployRootPath { get; set; }
        public string DeployRelativePath { get; set; }
        public string VersionToInstall { get; set; }
        public string CurrentVersion { get; set; }
        public ComponentTypes Type { get; set; }
        public string PackagePath { get; set; }
        public string PackageName { get; set; }

        /// <summary>
        /// Returns null unless both parts are non-blank. For example, "D:\pkgs" and "web.zip" give
        /// "D:\pkgs\web.zip". If PackageName is itself a rooted path, Path.Combine returns it
        /// alone.
        /// </summary>
        public string PackageFilePath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(PackagePath) 
                    || string.IsNullOrWhiteSpace(PackageName)) { return null; }
                return Path.Combine(PackagePath, PackageName);
            }
        }

        public Dictionary<string, string> Settings { get; set; }
        public ConnectionData DatabaseToRunConnectionData { get; set; }
        public string SourceRelativePath { get; set; }
        public List<ConfigurationFile> ConfigurationFiles { get; set; }
        public List<Guid> PlatformApplications { get; set; }
        public int Order { get; set; }
        public List<ComponentVersion> Versions { get; set; }
        public bool IsBlocking { get; set; }
        public bool SkipBuild { get; set; }
        public List<DatabasesToRun> DatabasesToRun { get; set; }
        public DateTime? InstallationDate { get; set; }
        public string HardWareId { get; set; }
    }
}
