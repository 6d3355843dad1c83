/*
 * Describes an installed program by name, publisher and install location, with an IsProductive
 * flag set for each program.
 */
using System;

namespace SELDANOR.Platform.Entities.ActivityTracker
{
    public class Program
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Publisher { get; set; }
        public bool IsProductive { get; set; }
        public string InstallLocation { get; set; }
    }
}
