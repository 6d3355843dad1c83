/*
 * Holds the start date from which a workstation's uptime is counted.
 */
using System;

namespace SELDANOR.Platform.Entities.ActivityTracker
{
    public class WorkStationUpTime
    {
        public Guid Id { get; set; }
        public DateTime StartDate { get; set; }
    }
}
