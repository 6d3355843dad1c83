/*
 * Entity recording that an application is scheduled for installation on an environment at
 * ScheduledDate, with an optional link to an Installation row and an IsExpired flag.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    
    public partial class ScheduledInstallation
    {
        public System.Guid Id { get; set; }
        public System.Guid ApplicationId { get; set; }
        public System.Guid EnvironmentId { get; set; }
        /// <summary>
        /// Nullable, so a schedule can exist without an Installation.
        /// </summary>
        public Nullable<System.Guid> InstallationId { get; set; }
        public System.DateTime ScheduledDate { get; set; }
        public bool IsExpired { get; set; }
    
        public virtual Installation Installation { get; set; }
        public virtual InstalledApplication InstalledApplication { get; set; }
        public virtual Environment Environment { get; set; }
    }
}
