using System.Collections.Generic;

namespace SELDANOR.Tasks.Calls
{
    /// <summary>
    /// Files to upload and the FTP/FTPS/SFTP connection to upload them over.
    /// </summary>
    public class UploadToFTP
    {
        public List<string> Files { get; set; }

        public Ftp.FtpConnection FTPConnection { get; set; }
    }
}
