using System;
using System.Collections.Generic;

namespace SELDANOR.Tasks.Model.Entities
{
    public class Export
    {
        /// <summary>
        /// Export identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Source database call identifier.
        /// </summary>
        public Guid SourceDatabaseCallId { get; set; }

        /// <summary>
        /// Source database call.
        /// </summary>
        public DatabaseCall Source { get; set; }

        /// <summary>
        /// Ftp identifier.
        /// </summary>
        public Nullable<Guid> FtpId { get; set; }

        /// <summary>
        /// Ftp configuration.
        /// </summary>
        public Ftp FtpConfiguration { get; set; }

        /// <summary>
        /// Output file.
        /// </summary>
        public File OutputFile { get; set; }

        /// <summary>
        /// Settings.
        /// </summary>
        public List<Setting> Settings { get; set; }

        /// <summary>
        /// Columns.
        /// </summary>
        public List<Column> Columns { get; set; }

        /// <summary>
        ///  Export template.
        /// </summary>
        public Template Template { get; set; }

        /// <summary>
        /// Output parameters.
        /// </summary>
        public List<Parameter> OutputParameters { get; set; }
    }
}
