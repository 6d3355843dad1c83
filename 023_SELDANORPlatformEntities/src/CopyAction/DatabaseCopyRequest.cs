/*
 * Describes one database to copy. It holds the instance and database, the environment and instance
 * names, the anonymization level and whether to remove the file, and it has a slot for its own
 * result.
 */
using System;

namespace SELDANOR.Platform.Entities.CopyAction
{
    public class DatabaseCopyRequest
    {
        public Guid InstanceId { get; set; }
        public int SqlInstanceId { get; set; }
        public string Database { get; set; }
        public bool RemoveFile { get; set; }
        public string EnvironmentName { get; set; }
        public AnonLevel AnonLevel { get; set; }
        public DatabaseResult DatabaseResult { get; set; }
        public bool IsPM { get; set; }
        public bool IsTM { get; set; }
        public string InstanceName { get; set; }
    }
}
