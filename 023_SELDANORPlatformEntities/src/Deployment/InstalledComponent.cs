/*
 * Describes a component as installed. It holds its own id and the ComponentId it comes from, the
 * version, settings, configuration files, platform application ids, deploy name and path, order,
 * and blocking and active flags.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class InstalledComponent
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public List<ConfigurationFile> ConfigurationFiles { get; set; }
        public Dictionary<string, string> Settings { get; set; }
        public List<Guid> PlatformApplications { get; set; }
        public Guid ComponentId { get; set; }
        public string DeployName { get; set; }
        public string DeployRelativePath { get; set; }
        /// <summary>
        /// A bare int here, unlike the ComponentTypes that Component uses.
        /// </summary>
        public int Type { get; set; }
        public int Order { get; set; }
        public bool IsBlocking { get; set; }
        public bool IsActive { get; set; }
    }
}
