/*
 * Entity for one build row, with its timestamps, numeric state, optional SId that
 * BuildResultRepository searches by, and its log entries.
 */
namespace SELDANOR.Tasks.Tester.DAL
{
    using System;
    using System.Collections.Generic;
    
    public partial class ApplicationBuild
    {
        public ApplicationBuild()
        {
            // An empty set lets code add log entries to a new build without a null check.
            this.ApplicationBuildLogs = new HashSet<ApplicationBuildLog>();
        }
    
        public int Id { get; set; }
        public System.Guid ApplicationStageId { get; set; }
        public Nullable<int> UserId { get; set; }
        public System.DateTime DateAdded { get; set; }
        public Nullable<System.DateTime> DateStarted { get; set; }
        public Nullable<System.DateTime> DateEnded { get; set; }
        public int State { get; set; }
        public Nullable<System.Guid> SId { get; set; }
    
        public virtual ICollection<ApplicationBuildLog> ApplicationBuildLogs { get; set; }
    }
}
