/*
 * Request-wide number and date formatting that ValuePostProcessor reads.
 */
namespace SELDANOR.Tasks.Export
{
    public class FormatSettings
    {
        public string DecimalSeparator { get; set; }
        public string GroupSeparator { get; set; }
        public string DateFormat { get; set; }
        public int? DecimalsNumber { get; set; }
        public string SheetNameTemplate { get; set; }
    }
}
