/*
 * Extends Component with an IIS application pool.
 */
using SELDANOR.Platform.Entities.IIS;
using System;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class WebApplicationComponent : Component
    {
        public ApplicationPool ApplicationPool { get; set; }

        public WebApplicationComponent() { }

        /// <summary>
        /// Copies only the id, name, type, deploy name and path, and current and install versions.
        /// Package, settings, database and ordering members keep their defaults, ApplicationPool
        /// stays null, and a null c leaves everything at defaults.
        /// </summary>
        public WebApplicationComponent(Component c)
        {
            if (c == null) { return; }
            this.CurrentVersion = c.CurrentVersion;
            this.DeployName = c.DeployName;
            this.DeployRelativePath = c.DeployRelativePath;
            this.Id = c.Id;
            this.Name = c.Name;
            this.Type = c.Type;
            this.VersionToInstall = c.VersionToInstall;
        }
    }
}
