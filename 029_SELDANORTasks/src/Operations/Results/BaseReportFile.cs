/*
 * Path and name of one file attached to an operation report.
 */
namespace SELDANOR.Tasks.Operations.Results
{
    public class BaseReportFile
    {
        public string FilePath { get; set; }
        public string FileName { get; set; }
    }
}
