using System;
using System.Collections.Generic;

namespace SELDANOR.Tasks.Model.Entities
{
    public class Import
    {
        /// <summary>
        /// Identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Source type identifier.
        /// </summary>
        public Guid SourceTypeId { get; set; }

        /// <summary>
        /// Source type name.
        /// </summary>
        public string SourceTypeName { get; set; }

        /// <summary>
        /// Target database call identifier.
        /// </summary>
        public Guid TargetDatabaseCallId { get; set; }

        /// <summary>
        /// Target database call.
        /// </summary>
        public DatabaseCall TargetDatabaseCall { get; set; }

        /// <summary>
        /// Source path type identifier.
        /// </summary>
        public Nullable<Guid> SourcePathTypeId { get; set; }

        /// <summary>
        /// Ftp identifier.
        /// </summary>
        public Nullable<Guid> FtpId { get; set; }

        /// <summary>
        /// Ftp source.
        /// </summary>
        public Ftp FtpSource { get; set; }

        /// <summary>
        /// Path to file.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Source database call identifier.
        /// </summary>
        public Nullable<Guid> SourceDatabaseCallId { get; set; }

        /// <summary>
        /// Source database call;
        /// </summary>
        public DatabaseCall SourceDatabaseCall { get; set; }

        /// <summary>
        /// Settings.
        /// </summary>
        public List<Setting> Settings { get; set; }

        /// <summary>
        /// Files (in case of zip)
        /// </summary>
        public List<File> Files { get; set; }

        /// <summary>
        /// Columns.
        /// </summary>
        public List<Column> Columns { get; set; }

        /// <summary>
        /// Operation Id
        /// </summary>
        public Nullable<Guid> OperationId { get; set; }
    }
}
