/*
 * Reports a database update, where success means Exception is null, and flags whether a new
 * database was created.
 */
using System;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class UpdateDatabaseResult
    {
        public bool IsSuccess { get { return Exception == null; } }
        public Exception Exception { get; set; }
        public bool CreatedNewDatabase { get; set;}
    }
}
