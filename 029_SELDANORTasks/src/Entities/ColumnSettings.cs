/*
 * Holds per-column formatting options: decimal and group separators, a date format and an optional
 * number of decimals.
 */
using SELDANOR.CSharp.Attributes;
using SELDANOR.Tasks.Resources;

namespace SELDANOR.Tasks.Entities
{
    public class ColumnSettings
    {
        public string DecimalSeparator { get; set; }
        public string GroupSeparator { get; set; }
        public string DateFormat { get; set; }
        public int? DecimalsNumber { get; set; }
    }
}
