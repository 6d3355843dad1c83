/*
 * Extends the shared application entity with deployment targets. These are the environment,
 * client, optional version, offline file path, component, company database, start version, and
 * external and run-scripts flags.
 */
using SELDANOR.Platform.Entities.Build;
using System;

namespace SELDANOR.Platform.Entities.Deployment
{
    /// <summary>
    /// The base is named by its full namespace, because the bare Application here would mean this
    /// class itself.
    /// </summary>
    public class Application : SELDANOR.Platform.Entities.Application
    {
        public Guid EnvironmentId { get; set; }
        public int? ApplicationVersionId { get; set; }
        public string OfflineFilePath { get; set; }
        public Guid ClientId { get; set; }
        public Guid ComponentIdToInstall { get; set; }
        public Guid CompanyDatabaseIdToRun { get; set; }
        public string VersionToStart { get; set; }
        public bool FromExternal { get; set; }
        public bool RunScripts { get; set; }
    }
}
