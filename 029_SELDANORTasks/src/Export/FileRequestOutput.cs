/*
 * Holds the settings for one export output: destination folder and file name, format, delimiters
 * and lengths, FTP, SQL and network access, column definitions, output parameters, and an inline
 * or on-disk XML template.
 */
using SELDANOR.Common;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.Ftp;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace SELDANOR.Tasks.Export
{
    public class FileRequestOutput
    {
        public string FolderPath { get; set; }
        public string FileName { get; set; }
        public FileTypes FileType { get; set; }
        /// <summary>
        /// Recomputed on every read by Path.Combine, which throws if either part is null.
        /// </summary>
        public string FilePath => Path.Combine(FolderPath, FileName);
        public bool HasHeader { get; set; }
        public string ColumnDelimiter { get; set; }
        public string Lengths { get; set; }
        public bool FixedLength { get; set; }
        public FtpConnection FtpConnection { get; set; }
        public SqlOutput SqlOutput { get; set; }
        /// <summary>
        /// When this is null or empty, template exports use every reader field instead of computed
        /// columns.
        /// </summary>
        public List<OutputColumn> Columns { get; set; }
        public Dictionary<string, string> OutputParameters { get; set; }
        
        public string TemplatePath { get; set; }
        public string Template { get; set; }
        public NetworkCredential NetworkCredentials { get; set; }
    }
}
