/*
 * Entity for a release environment: its main and log database names, its stage, and its links to
 * SQL instances, servers and scheduled installations.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Deploy.Soldavik.DL
{
    public class Environment
    {
        /// <summary>
        /// The three collections start empty so a new environment can take links at once.
        /// RegisterReleaseEnvironment calls ServerEnvironments.Any on a freshly built instance.
        /// </summary>
        public Environment()
        {
            this.EnvironmentInstances = new HashSet<EnvironmentInstance>();
            this.ScheduledInstallations = new HashSet<ScheduledInstallation>();
            this.ServerEnvironments = new HashSet<ServerEnvironment>();
        }
    
        public System.Guid Id { get; set; }
        public string Name { get; set; }
        public System.Guid StageId { get; set; }
        public string Database { get; set; }
        public string LogDatabase { get; set; }
        public Nullable<bool> NeedsSync { get; set; }
        public bool IsSSSEnabled { get; set; }
    
        public virtual ICollection<EnvironmentInstance> EnvironmentInstances { get; set; }
        public virtual Stage Stage { get; set; }
        public virtual ICollection<ScheduledInstallation> ScheduledInstallations { get; set; }
        public virtual ICollection<ServerEnvironment> ServerEnvironments { get; set; }
    }
}
