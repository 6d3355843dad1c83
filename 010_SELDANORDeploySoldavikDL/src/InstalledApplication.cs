/*
 * Holds one installed application with its key material, its optional owning installation, its
 * installed components and its scheduled installations.
 */
namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    using System.Collections.Generic;

    public class InstalledApplication
    {
        /// <summary>
        /// Both collections start empty, so a new instance can have items added without null
        /// checks.
        /// </summary>
        public InstalledApplication()
        {
            this.InstalledApplicationComponents = new HashSet<InstalledApplicationComponent>();
            this.ScheduledInstallations = new HashSet<ScheduledInstallation>();
        }

        public System.Guid Id { get; set; }
        public System.Guid ApplicationId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Nullable, so an installed application may exist without an Installation linked to it.
        /// </summary>
        public Nullable<System.Guid> InstallationId { get; set; }
        public byte[] MasterKey { get; set; }
        public byte[] PublicKey { get; set; }
        public byte[] PrivateKey { get; set; }
        public byte[] SourcePublicKey { get; set; }

        public virtual ICollection<InstalledApplicationComponent> InstalledApplicationComponents { get; set; }
        public virtual Installation Installation { get; set; }
        public virtual ICollection<ScheduledInstallation> ScheduledInstallations { get; set; }
    }
}
