/*
 * Ties one machine, known by IP and name, to what is tracked on it: browser and program activity,
 * installed programs and uptime.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.ActivityTracker
{
    public enum WorkStationTypes
    {
        Other = 0,
        Server = 1,
        Desktop = 2,
    }

    public class WorkStation
    {
        public Guid Id { get; set; }
        public string IP { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// This class creates none of its lists, so each stays null until a caller assigns it.
        /// </summary>
        public List<BrowserActivity> BrowserActivity { get; set; }

        public WorkStationUpTime WorkStationUpTime { get; set; }
        public WorkStationTypes WorkStationType { get; set; }

        public List<InstalledProgram> InstalledPrograms { get; set; }

        public List<ProgramActivity> ProgramActivity { get; set; }

    }
}
