/*
 * One log message of a build, linked by ApplicationBuildId; BuildResultRepository treats Type 3 as
 * an error entry.
 */
namespace SELDANOR.Tasks.Tester.DAL
{
    using System;
    
    public partial class ApplicationBuildLog
    {
        public long Id { get; set; }
        public int ApplicationBuildId { get; set; }
        public System.DateTime Date { get; set; }
        public string Message { get; set; }
        public int Type { get; set; }
    
        public virtual ApplicationBuild ApplicationBuild { get; set; }
    }
}
