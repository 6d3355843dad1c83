/*
 * Entity describing one export: a required source database call and target type, an optional FTP
 * destination, the owning operation, and its output parameters.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    using System.Collections.Generic;
    
    public partial class Export
    {
        public Export()
        {
            this.ExportParameters = new HashSet<ExportParameter>();
        }
    
        public System.Guid Id { get; set; }
        public System.Guid SourceDatabaseCallId { get; set; }
        public System.Guid TargetTypeId { get; set; }
        /// <summary>
        /// FtpId is nullable, so an export can have no FTP destination, in which case Ftp is null.
        /// </summary>
        public Nullable<System.Guid> FtpId { get; set; }
        public System.Guid OperationId { get; set; }
    
        public virtual DatabaseCall DatabaseCall { get; set; }
        public virtual DataSourceTargetType DataSourceTargetType { get; set; }
        public virtual Ftp Ftp { get; set; }
        public virtual Operation Operation { get; set; }
        public virtual ICollection<ExportParameter> ExportParameters { get; set; }
    }
}
