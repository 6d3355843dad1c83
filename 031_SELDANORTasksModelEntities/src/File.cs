using System;
using System.Collections.Generic;

namespace SELDANOR.Tasks.Model.Entities
{
    public class File
    {
        /// <summary>
        /// File identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// File name.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// File target identifier.
        /// </summary>
        public Nullable<Guid> DatabaseCallId { get; set; }

        /// <summary>
        /// File target.
        /// </summary>
        public DatabaseCall FileTarget { get; set; }

        /// <summary>
        /// File type identifier.
        /// </summary>
        public Nullable<Guid> FileTypeId { get; set; }

        /// <summary>
        /// File type name.
        /// </summary>
        public string FileTypeName { get; set; }

        /// <summary>
        /// File columns.
        /// </summary>
        public List<Column> Columns { get; set; }

        /// <summary>
        /// File settings.
        /// </summary>
        public List<Setting> Settings { get; set; }

        /// <summary>
        /// File path
        /// </summary>
        public string FilePath { get; set; }
    }
}
