/*
 * Chooses the client for a connection: a host starting with "sftp", in any letter case, gets an
 * SftpConnection, and any other host gets an FTPClient.
 */
using System;


namespace SELDANOR.FTP
{
    public class ClientFactory
    {
        public static IFTPClient GetClient(FtpConnectionInfo ftpConnection)
        {
            // A null connection is rejected before Host is read.
            if (ftpConnection == null)
                throw new ArgumentNullException(nameof(ftpConnection));

            if (ftpConnection.Host.StartsWith("sftp", StringComparison.OrdinalIgnoreCase))
                return new SftpConnection(ftpConnection);
            else
                return new FTPClient(ftpConnection);
        }

    }
}
