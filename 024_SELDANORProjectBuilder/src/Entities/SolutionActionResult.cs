/*
 * Result of the solution-level Builder actions: a success flag and the collected log lines.
 */
using System.Collections.Generic;

namespace SELDANOR.ProjectBuilder.Entities
{
    public class SolutionActionResult
    {
        public List<string> Logs { get; set; }
        public bool Succeeded { get; set; }
    }
}
