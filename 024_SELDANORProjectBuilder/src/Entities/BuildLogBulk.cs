/*
 * Groups log entries into a general list and lists keyed by an int, with a LastSent timestamp;
 * both collections start empty.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.ProjectBuilder.Entities
{
    public class BuildLogBulk
    {
        public BuildLogBulk()
        {
            Logs = new List<BuildLog>();
            ComponentsLogs = new Dictionary<int, List<BuildLog>>();
        }

        public List<BuildLog> Logs { get; set; }
        public Dictionary<int, List<BuildLog>> ComponentsLogs { get; set; }
        public DateTime LastSent { get; set; }
    }
}
