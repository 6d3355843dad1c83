/*
 * Describes a schedule: whether it repeats, its recurrence type and interval, start date and hour,
 * an optional end date and the last run date.
 */
using SELDANOR.Tasks.Resources;
using System;

namespace SELDANOR.Tasks.Entities.Recurrence
{
    public class Frequency
    {
        public bool Repeat { get; set; }

        public RecurrenceType Type { get; set; }

        public int Interval { get; set; }

        public TimeSpan StartHour { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime? LastRunDate { get; set; }
    }
}
