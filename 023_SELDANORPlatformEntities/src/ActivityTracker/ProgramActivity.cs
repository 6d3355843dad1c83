/*
 * Holds the time spent in one Program and is listed under a WorkStation's ProgramActivity.
 */
using System;

namespace SELDANOR.Platform.Entities.ActivityTracker
{
    public class ProgramActivity
    {
        public Guid Id { get; set; }
        public Program Program { get; set; }
        public int TimeSpent { get; set; }
    }
}
