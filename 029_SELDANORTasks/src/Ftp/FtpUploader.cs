/*
 * Uploads one local file to an FTP, FTPS or SFTP server, chosen by the connection's HostType.
 * Plain FTP goes through FTPClient, FTPS through a WinSCP session built from the Host string, and
 * SFTP through an SSH.NET client that first creates and enters RelativePath. Progress goes out
 * through the static Message event. A missing local file raises HandledException before any
 * connection is made.
 */
using Renci.SshNet;
using SELDANOR.Common;
using SELDANOR.FTP;
using SELDANOR.Logger;
using SELDANOR.Messager;
using SELDANOR.Tasks.Properties;
using System;
using System.Text.RegularExpressions;

namespace SELDANOR.Tasks.Ftp
{
    public class FtpUploader
    {
        public delegate void MessageHandler(object source, Message e);
        public static event MessageHandler Message;
        public static string ftpPassword;
        /// <summary>
        /// Failures surface as exceptions rather than a return value. The success message is sent
        /// only when the switch completes.
        /// </summary>
        public static void UploadToFtp(FtpConnection ftpConnection, string filePath, bool verbose = false)
        {
            if (!System.IO.File.Exists(filePath))
            {
                throw new HandledException(Strings.FTPNotFound);
            }

            SendMessage(Strings.FTPUpload);

            // This sets EnableSsl on the caller's connection object for Ftps and does not reset it
            // for other host types.
            if (ftpConnection.HostType == FtpType.Ftps)
            {
                ftpConnection.EnableSsl = true;
            }

            switch (ftpConnection.HostType)
            {
                case FtpType.Ftp:
                    FTPClient client = new FTPClient(ftpConnection);
                    // When RelativePath is given, the remote directory is created first, then the
                    // file is uploaded to that path.
                    if (!string.IsNullOrWhiteSpace(ftpConnection.RelativePath))
                    {
                        client.CreateDirectory(ftpConnection.RelativePath);
                    }
                    client.UploadFile(filePath, ftpConnection.RelativePath);
                    break;
                case FtpType.Ftps:
                    var regex = new Regex(@"^(?<proto>\w+):\/\/(?<host>[^:/]+)(:(?<port>\d+)?)?", RegexOptions.None, TimeSpan.FromMilliseconds(150));
                    var match = regex.Match(ftpConnection.Host);
                    var host = match.Groups["host"].Value;
                    var port = match.Groups["port"].Value;

                    // When no port was given, 21 is used.
                    if (string.IsNullOrEmpty(port))
                    {
                        port = "21";
                    }

                    // FtpSecure selects the TLS mode. When AcceptAnyTlsCertificate is true, WinSCP
                    // accepts the server certificate without checking it.
                    WinSCP.SessionOptions sessionOptions = new WinSCP.SessionOptions
                    {
                        Protocol = WinSCP.Protocol.Ftp,
                        HostName = host,
                        PortNumber = int.Parse(port),
                        UserName = ftpConnection.Username,
                        Password = ftpConnection.Password,
                        FtpSecure = ftpConnection.FtpSecure,
                        GiveUpSecurityAndAcceptAnyTlsHostCertificate = ftpConnection.AcceptAnyTlsCertificate
                    };
                    using (WinSCP.Session session = new WinSCP.Session())
                    {
                        session.Open(sessionOptions);
                        WinSCP.TransferOperationResult transferResult;
                        string remoteDir = ftpConnection.RelativePath;
                        // A trailing slash is added so the file name is appended as a child, e.g.
                        // out plus a.csv gives out/a.csv. An empty RelativePath puts the bare file
                        // name relative to the current remote directory.
                        if (!string.IsNullOrEmpty(remoteDir) && !remoteDir.EndsWith("/"))
                        {
                            remoteDir += "/";
                        }
                        // The false argument keeps the local file after the transfer, and null
                        // uses the default transfer options.
                        transferResult = session.PutFiles(filePath, remoteDir + System.IO.Path.GetFileName(filePath), false, null);
                        // Check throws if the transfer failed, so a failed upload leaves this
                        // method through that exception.
                        transferResult.Check();
                    };
                    break;
                case FtpType.Sftp:
                    SftpClient sftpClient = null;
                    try
                    {
                        SendMessage(Strings.SFTPCreate);
                        string connection = null;
                        sftpClient = SftpConnection.CreateClient(ftpConnection, out connection);
                        SendMessage(Strings.ConnectingTo + connection);
                        sftpClient.Connect();
                        // A missing RelativePath is created and then made current, so UploadFile
                        // can be given just the file name.
                        if (!string.IsNullOrWhiteSpace(ftpConnection.RelativePath))
                        {
                            if (!sftpClient.Exists(ftpConnection.RelativePath))
                            {
                                sftpClient.CreateDirectory(ftpConnection.RelativePath);
                            }
                            sftpClient.ChangeDirectory(ftpConnection.RelativePath);
                        }

                        SendMessage(Strings.ChangedDirectory + ftpConnection.RelativePath);

                        // FileMode.Open needs an existing file; the check at method entry has
                        // already confirmed that it exists.
                        using (var fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open))
                        {
                            SendMessage(Strings.UploadingFile + filePath);
                            sftpClient.BufferSize = 4096;
                            sftpClient.UploadFile(fs, System.IO.Path.GetFileName(filePath));
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is reported through Message with the full exception text and
                        // then rethrown to the caller.
                        SendMessage(Strings.FTPUploadError, LogType.Error);
                        SendMessage(Strings.Error + ex.ToString());
                        throw ex;
                    }
                    finally
                    {
                        // Runs even when the error is rethrown: it disconnects only a connected
                        // client and disposes any created client.
                        if (sftpClient != null && sftpClient.IsConnected)
                            sftpClient.Disconnect();
                        if (sftpClient != null)
                            sftpClient.Dispose();
                    }
                    break;
            };

            SendMessage(Strings.FTPUploadSuccess, LogType.Success);
        }

        private static void SendMessage(string message, LogType type = LogType.Info, string fileName = null, bool isLast = false)
        {
            // Blank messages are dropped, and the sender passed to handlers is
            // typeof(FtpDownloader).
            if (string.IsNullOrWhiteSpace(message))
                return;
            if (Message != null)
                Message(typeof(FtpDownloader), new Message { LogMessage = message, LogType = type, FileName = fileName, IsLast = isLast });
        }
    }
}
