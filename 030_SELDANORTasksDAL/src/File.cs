/*
 * Entity describing a file: its name, its path, an optional type and an optional database call.
 * Its columns, settings and owning operations are reached through join rows.
 */
namespace SELDANOR.Tasks.DAL
{
    using System;
    using System.Collections.Generic;
    
    public partial class File
    {
        public File()
        {
            this.FileColumns = new HashSet<FileColumn>();
            this.FileSettings = new HashSet<FileSetting>();
            this.OperationFiles = new HashSet<OperationFile>();
        }
    
        public System.Guid Id { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// Both keys are nullable, so DatabaseCall and FileType can be null.
        /// </summary>
        public Nullable<System.Guid> DatabaseCallId { get; set; }
        public Nullable<System.Guid> FileTypeId { get; set; }
        public string FilePath { get; set; }
    
        public virtual DatabaseCall DatabaseCall { get; set; }
        public virtual ICollection<FileColumn> FileColumns { get; set; }
        public virtual FileType FileType { get; set; }
        public virtual ICollection<FileSetting> FileSettings { get; set; }
        public virtual ICollection<OperationFile> OperationFiles { get; set; }
    }
}
