/*
 * Carries what DataExporter needs for one export run: the connection and query, bound parameters,
 * output file settings, formatting, FTP target, optional per-sheet sources and the command
 * timeout.
 */
using SELDANOR.Mailer;
using SELDANOR.Tasks.Entities;
using System.Collections.Generic;
using System.Data.OleDb;
using SELDANOR.Tasks.Ftp;

namespace SELDANOR.Tasks.Export
{
    public class ExportStoredProcedureResultsRequest
    {
        public string ConnectionString { get; set; }
        public Query Query { get; set; }
        public List<OleDbParameter> Parameters { get; set; }
        public FileRequestOutput Output { get; set; }
        public SmtpConfiguration Smtp { get; set; }
        public FormatSettings FormatSettings { get; set; }
        public FtpConnection Ftp { get; set; }
        public List<TaskSheet> Sheets { get; set; }
        public int? SqlConnectionTimeout { get; set; }
    }
}
