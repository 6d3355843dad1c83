/*
 * Describes a script run as a file path plus a list of named string arguments.
 */
using System.Collections.Generic;
using SELDANOR.Tasks.PowerShell;

namespace SELDANOR.Tasks.PowerShell
{
    public class PowerShellAttributes
    {
        public string FilePath { get; set; }
        public List<Args> Params { get; set; }
    }

    public class Args
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
