/*
 * Records the outcome for one source database as a status, a message and a date.
 */
using System;

namespace SELDANOR.Platform.Entities.CopyAction
{
    public class DatabaseResult
    {
        public string Message { get; set; }
        public DateTime Date { get; set; }
        public string SourceDatabase { get; set; }
        public ActionComponentStates Status { get; set; }
    }
}
