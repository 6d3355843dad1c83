/*
 * Stands in for the WinSCP .NET assembly (WinSCPnet, namespace WinSCP), which drives the Windows program winscp.exe.
 * Only the members SELDANOR.Tasks calls: SessionOptions, Session.Open / PutFiles, TransferOperationResult.Check.
 * FTP and FTPS (explicit TLS) go through System.Net.FtpWebRequest, SFTP through SSH.NET.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using Renci.SshNet;

namespace WinSCP
{
    public enum Protocol
    {
        Sftp,
        Scp,
        Ftp,
        Webdav,
        S3
    }

    public enum FtpSecure
    {
        None,
        Implicit,
        Explicit
    }

    public sealed class SessionOptions
    {
        public Protocol Protocol { get; set; }
        public string HostName { get; set; }
        public int PortNumber { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public FtpSecure FtpSecure { get; set; }
        public bool GiveUpSecurityAndAcceptAnyTlsHostCertificate { get; set; }
    }

    public sealed class TransferOptions
    {
    }

    public sealed class SessionRemoteException : Exception
    {
        public SessionRemoteException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public sealed class TransferOperationResult
    {
        public bool IsSuccess { get { return Failure == null; } }

        internal Exception Failure { get; set; }

        /// <summary>
        /// Throws the failure of the transfer, if any.
        /// </summary>
        public void Check()
        {
            if (Failure != null)
            {
                throw new SessionRemoteException(Failure.Message, Failure);
            }
        }
    }

    public sealed class Session : IDisposable
    {
        private SessionOptions options;
        private SftpClient sftp;

        public void Open(SessionOptions sessionOptions)
        {
            options = sessionOptions;
            if (options.Protocol == Protocol.Sftp)
            {
                // The host key is not checked, whereas WinSCP's Open needs SshHostKeyFingerprint
                // for SFTP unless any host key is accepted explicitly.
                sftp = new SftpClient(options.HostName, options.PortNumber == 0 ? 22 : options.PortNumber, options.UserName, options.Password);
                sftp.Connect();
            }
            else if (options.Protocol != Protocol.Ftp)
            {
                // Scp, Webdav and S3 throw here, as implicit FTPS does below, though WinSCP opens
                // sessions with all of them.
                throw new NotSupportedException("Protocol " + options.Protocol + " is not supported.");
            }
            else if (options.FtpSecure == FtpSecure.Implicit)
            {
                throw new NotSupportedException("Implicit FTPS is not supported; use explicit FTPS.");
            }
        }

        /// <summary>
        /// Uploads a local file; a remote path ending in "/" is a folder that keeps the local file name.
        /// </summary>
        public TransferOperationResult PutFiles(string localPath, string remotePath, bool remove = false, TransferOptions options = null)
        {
            // The options argument is ignored, unlike in WinSCP, which applies TransferOptions.
            var result = new TransferOperationResult();
            if (string.IsNullOrEmpty(remotePath) || remotePath.EndsWith("/"))
            {
                remotePath = (remotePath ?? string.Empty) + Path.GetFileName(localPath);
            }

            try
            {
                if (sftp != null)
                {
                    using (var stream = File.OpenRead(localPath))
                    {
                        sftp.UploadFile(stream, remotePath, true);
                    }
                }
                else
                {
                    UploadFtp(localPath, remotePath);
                }

                if (remove)
                {
                    File.Delete(localPath);
                }
            }
            catch (Exception ex)
            {
                // Any failure becomes this result's Failure, even when Open was never called,
                // whereas WinSCP throws InvalidOperationException on a session that is not open.
                result.Failure = ex;
            }
            return result;
        }

        private void UploadFtp(string localPath, string remotePath)
        {
            var uri = new UriBuilder("ftp", this.options.HostName, this.options.PortNumber == 0 ? 21 : this.options.PortNumber, remotePath.TrimStart('/')).Uri;
            var request = (FtpWebRequest)WebRequest.Create(uri);
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.Credentials = new NetworkCredential(this.options.UserName, this.options.Password);
            request.EnableSsl = this.options.FtpSecure == FtpSecure.Explicit;
            request.UseBinary = true;

            RemoteCertificateValidationCallback previous = ServicePointManager.ServerCertificateValidationCallback;
            if (request.EnableSsl && this.options.GiveUpSecurityAndAcceptAnyTlsHostCertificate)
            {
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            }
            try
            {
                using (var input = File.OpenRead(localPath))
                using (var output = request.GetRequestStream())
                {
                    input.CopyTo(output);
                }
                using (request.GetResponse())
                {
                }
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = previous;
            }
        }

        public void Dispose()
        {
            if (sftp != null)
            {
                if (sftp.IsConnected)
                {
                    sftp.Disconnect();
                }
                sftp.Dispose();
                sftp = null;
            }
        }
    }
}
