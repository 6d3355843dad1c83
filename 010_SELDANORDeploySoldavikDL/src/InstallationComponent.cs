/*
 * Ties one component, at a given version text, to one installation through InstallationId and
 * ComponentId, alongside the Installation and Component navigation properties. It owns its agent
 * links, configuration files, settings, platform application links and items, each held in a
 * virtual collection.
 */
namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    using System.Collections.Generic;
    
    public class InstallationComponent
    {
        public InstallationComponent()
        {
            // Every collection starts as an empty HashSet, so adding children to a new component
            // needs no null check.
            this.AgentInstallationComponents = new HashSet<AgentInstallationComponent>();
            this.InstallationComponentConfigurationFiles = new HashSet<InstallationComponentConfigurationFile>();
            this.InstallationComponentSettings = new HashSet<InstallationComponentSetting>();
            this.InstallationComponentPlatformApplications = new HashSet<InstallationComponentPlatformApplication>();
            this.InstallationComponentItems = new HashSet<InstallationComponentItem>();
        }
    
        public System.Guid Id { get; set; }
        /// <summary>
        /// These identifiers pair with the Installation and Component navigation properties below.
        /// </summary>
        public System.Guid InstallationId { get; set; }
        public System.Guid ComponentId { get; set; }
        public string Version { get; set; }
    
        public virtual Component Component { get; set; }
        public virtual Installation Installation { get; set; }
        public virtual ICollection<AgentInstallationComponent> AgentInstallationComponents { get; set; }
        public virtual ICollection<InstallationComponentConfigurationFile> InstallationComponentConfigurationFiles { get; set; }
        public virtual ICollection<InstallationComponentSetting> InstallationComponentSettings { get; set; }
        public virtual ICollection<InstallationComponentPlatformApplication> InstallationComponentPlatformApplications { get; set; }
        public virtual ICollection<InstallationComponentItem> InstallationComponentItems { get; set; }
    }
}
