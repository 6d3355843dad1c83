/*
 * Holds one installation run: optional start and end times, the optional application and version
 * it concerns, the date it was added, a version name, an integer status, the user, a verification
 * flag, and stage and branch text. Its related components, logs, installed applications and
 * scheduled installations are exposed as virtual collections.
 */
namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    using System.Collections.Generic;
    
    public class Installation
    {
        public Installation()
        {
            // Collections start as empty HashSets, so a new instance can be filled without null
            // checks.
            this.InstallationComponents = new HashSet<InstallationComponent>();
            this.InstallationLogs = new HashSet<InstallationLog>();
            this.InstalledApplications = new HashSet<InstalledApplication>();
            this.ScheduledInstallations = new HashSet<ScheduledInstallation>();
        }
    
        public System.Guid Id { get; set; }
        public Nullable<System.DateTime> StartDate { get; set; }
        public Nullable<System.DateTime> EndDate { get; set; }
        public Nullable<System.Guid> ApplicationId { get; set; }
        public Nullable<int> ApplicationVersionId { get; set; }
        public System.DateTime DateAdded { get; set; }
        public string VersionName { get; set; }
        public int Status { get; set; }
        public string UserName { get; set; }
        public bool IsVerified { get; set; }
        public string Stage { get; set; }
        public string Branch { get; set; }
    
        public virtual ICollection<InstallationComponent> InstallationComponents { get; set; }
        public virtual ICollection<InstallationLog> InstallationLogs { get; set; }
        public virtual ICollection<InstalledApplication> InstalledApplications { get; set; }
        public virtual ICollection<ScheduledInstallation> ScheduledInstallations { get; set; }
    }
}
