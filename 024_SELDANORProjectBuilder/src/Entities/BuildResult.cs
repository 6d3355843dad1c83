/*
 * Outcome of BuildComponent: the output folder, whether the marker caused a skip, the collected
 * log lines and success.
 */
using System.Collections.Generic;

namespace SELDANOR.ProjectBuilder.Entities
{
    public class BuildResult
    {
        public bool SkippedBuild { get; set; }
        public string OutputPath { get; set; }
        public List<string> Logs { get; set; }
        public bool Succeeded { get; set; }
    }
}
