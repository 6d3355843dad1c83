/*
 * Holds the outcome of one operation run: the operation, any exception, the report, output
 * parameters, extra text, start and end times, and the database target. The database call fills
 * Instance and Database on success and on failure. Its catch block uses the three-argument
 * constructor with additionalInfo.
 */
using System;
using System.Collections.Specialized;

namespace SELDANOR.Tasks.Operations.Results
{
    public class BaseOperationResult
    {
        public Exception Exception { get; set; }
        public BaseOperation Operation { get; set; }
        public BaseOperationReport Report { get; set; }
        public NameValueCollection OutputParameters { get; set; }
        public string AdditionalInfo { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Instance { get; set; }
        public string Database { get; set; }

        public BaseOperationResult()
        {
        }

        public BaseOperationResult(BaseOperation operation)
        {
            Operation = operation;
        }

        public BaseOperationResult(BaseOperation operation, Exception ex)
        {
            Operation = operation;
            Exception = ex;
        }

        /// <summary>
        /// A call with exactly two arguments binds to the two-parameter overload above, because C#
        /// prefers a candidate that needs no default-filled optional argument.
        /// </summary>
        public BaseOperationResult(BaseOperation operation, Exception ex, string additionalInfo = null)
        {
            Operation = operation;
            Exception = ex;
            AdditionalInfo = additionalInfo;
        }
    }
}
