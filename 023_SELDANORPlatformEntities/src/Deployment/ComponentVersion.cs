/*
 * Names a component version, with an optional package hash and branch. The constructors set either
 * the version alone, or the version and hash with an optional branch.
 */
using System;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class ComponentVersion
    {
        public string Version { get; set; }
        public string PackageHash { get; set; }
        public string Branch { get; set; }
        public ComponentVersion()
        {
        }
        public ComponentVersion(string version)
        {
            this.Version = version;
        }
        /// <summary>
        /// Branch is null when it is omitted.
        /// </summary>
        public ComponentVersion(string version, string hash, string branch = null)
        {
            this.Version = version;
            this.PackageHash = hash;
            this.Branch = branch;
        }
    }
}
