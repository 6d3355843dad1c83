/*
 * Component row with name, short type code, deploy name and relative path, and an active flag. It
 * is reachable from agent components, settings, installed applications and installation
 * components.
 */
namespace SELDANOR.Deploy.Web.DAL
{
    using System;
    using System.Collections.Generic;
    
    public class Component
    {
        /// <summary>
        /// All four navigation collections start as empty sets, so a new component can take
        /// children before it is saved.
        /// </summary>
        public Component()
        {
            this.AgentComponents = new HashSet<AgentComponent>();
            this.ComponentSettings = new HashSet<ComponentSetting>();
            this.InstalledApplicationComponents = new HashSet<InstalledApplicationComponent>();
            this.InstallationComponents = new HashSet<InstallationComponent>();
        }
    
        public System.Guid Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Stored as short, so values must fit in 16 bits.
        /// </summary>
        public short Type { get; set; }
        public string DeployName { get; set; }
        public string DeployRelativePath { get; set; }
        public bool IsActive { get; set; }
    
        public virtual ICollection<AgentComponent> AgentComponents { get; set; }
        public virtual ICollection<ComponentSetting> ComponentSettings { get; set; }
        public virtual ICollection<InstalledApplicationComponent> InstalledApplicationComponents { get; set; }
        public virtual ICollection<InstallationComponent> InstallationComponents { get; set; }
    }
}
