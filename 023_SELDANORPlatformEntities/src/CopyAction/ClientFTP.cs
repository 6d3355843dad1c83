/*
 * Pairs an FTP server connection with the client, environment, FTP root and destination file path
 * for one transfer.
 */
using System;

namespace SELDANOR.Platform.Entities.CopyAction
{
    public class ClientFTP
    {
        public FTPServer ConnectionInfo { get; set; }
        public Guid ClientId { get; set; }
        public string Environment { get; set; }
        public string FtpRoot { get; set; }
        public string DestinationFilePath { get; set; }
    }
}
