/*
 * Report payload: text content, an error flag, attached files and an optional tabular response.
 */
using System.Collections.Generic;

namespace SELDANOR.Tasks.Operations.Results
{
    public class BaseOperationReport
    {
        public string Content { get; set; }
        public bool IsError { get; set; }
        public List<BaseReportFile> Files { get; set; }
        public Database.DataSetResponse DataSetResponse { get; set; }
    }
}
