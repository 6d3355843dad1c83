/*
 * Entity describing an import from a source type into a required target database call. It can
 * optionally name a path type, an FTP id, a path, a source database call and an operation.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    
    public partial class Import
    {
        public System.Guid Id { get; set; }
        public System.Guid SourceTypeId { get; set; }
        public System.Guid TargetDatabaseCallId { get; set; }
        /// <summary>
        /// SourcePathTypeId and FtpId have no navigation properties here, so they are plain keys.
        /// </summary>
        public Nullable<System.Guid> SourcePathTypeId { get; set; }
        public Nullable<System.Guid> FtpId { get; set; }
        public string Path { get; set; }
        public Nullable<System.Guid> SourceDatabaseCallId { get; set; }
        public Nullable<System.Guid> OperationId { get; set; }
    
        public virtual DatabaseCall DatabaseCall { get; set; }
        public virtual DatabaseCall DatabaseCall1 { get; set; }
        public virtual DataSourceTargetType DataSourceTargetType { get; set; }
        public virtual Operation Operation { get; set; }
    }
}
