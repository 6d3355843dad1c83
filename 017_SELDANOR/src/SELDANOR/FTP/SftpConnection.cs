/*
 * Implements IFTPClient over SFTP with SSH.NET. The constructor parses Host and chooses password
 * authentication, with a keyboard-interactive fallback, or private-key authentication, creating
 * one SftpClient that every call reuses. Each operation connects on demand through Connect.
 * UploadFile, DownloadFile, Listfiles and DeleteFiles first move to the configured working
 * directory through SetWorkingDirectory, which creates it if it is missing. UploadFile,
 * DownloadFile and DeleteFiles always disconnect in finally blocks; the other operations
 * disconnect only when shouldDisconnect is true. A caller who wants one session across several
 * calls must therefore pass false.
 */
using Renci.SshNet;
using Renci.SshNet.Common;
using Renci.SshNet.Sftp;
using SELDANOR.Common;
using SELDANOR.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace SELDANOR.FTP
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class SftpConnection : IFTPClient
    {
        public bool IsSFTP => true;

        /// <summary>
        /// Used when Host carries no ":port" part.
        /// </summary>
        readonly int defaultPort = 22;
        public SftpConnection(FtpConnectionInfo ftpConnection = null)
        {
            if (ftpConnection == null || string.IsNullOrEmpty(ftpConnection.Host))
                throw new ArgumentNullException(nameof(ftpConnection));

            SetConnection(ftpConnection);

        }
        SftpClient client;
        string workingDirectory;

        private void SetConnection(FtpConnectionInfo ftpConnection)
        {
            if (ftpConnection == null)
                throw new ArgumentNullException(nameof(ftpConnection));

            string host = Regex.Replace(ftpConnection.Host, "^sftp://", "", RegexOptions.IgnoreCase);
            int port = defaultPort;
            // "server:2222" splits into host "server" and the text "2222"; DataConverter.ToInt32
            // receives defaultPort as its second argument, and any further ':' segments are
            // ignored.
            if (host.Contains(":"))
            {
                var hostData = host.Split(new char[] { ':' });
                host = hostData[0];
                port = DataConverter.ToInt32(hostData[1], defaultPort);
            }

            ConnectionInfo connectionInfo = null;
            // A non-blank password takes precedence, and the key file is used only when there is
            // no password.
            if (!ftpConnection.Password.IsNullOrWhiteSpace())
            {
                string ftpPassword = ftpConnection.Password;
                var methodPassword = new PasswordAuthenticationMethod(ftpConnection.Username, ftpPassword);

                KeyboardInteractiveAuthenticationMethod methodInteractive = new KeyboardInteractiveAuthenticationMethod(ftpConnection.Username);
                // The handler captures the password so HandleKeyEvent can answer the server's
                // prompts.
                methodInteractive.AuthenticationPrompt += new EventHandler<AuthenticationPromptEventArgs>((object sender, AuthenticationPromptEventArgs e) => { HandleKeyEvent(sender, e, ftpPassword); });

                var authenticationMethod = new AuthenticationMethod[] { methodPassword, methodInteractive };

                connectionInfo = new Renci.SshNet.ConnectionInfo(host, port, ftpConnection.Username, authenticationMethod);
            }
            else if (!ftpConnection.PrivateKeyPath.IsNullOrWhiteSpace())
            {
                // Every "Subject:" line, with its line breaks, is removed from the key text before
                // it is handed to PrivateKeyFile through a UTF-8 stream.
                string text = File.ReadAllText(ftpConnection.PrivateKeyPath);
                var re = new Regex("Subject:.*[\r\n]+", RegexOptions.IgnoreCase);
                text = re.Replace(text, "");
                MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text));
                // The passphrase is used only when it is non-blank.
                var keyFile = ftpConnection.PrivateKeyPassPhrase.IsNullOrWhiteSpace() ? new PrivateKeyFile(stream) : new PrivateKeyFile(stream, ftpConnection.PrivateKeyPassPhrase);
                connectionInfo = new Renci.SshNet.ConnectionInfo(host, port, ftpConnection.Username, new PrivateKeyAuthenticationMethod(ftpConnection.Username, keyFile));
            }
            else
            {
                throw new Exception("No sftp authentication method was provided!");

            }

            // The client is created here but not connected; Connect opens the session later.
            this.client = new SftpClient(connectionInfo);
            this.workingDirectory = ftpConnection.WorkingDirectory;
        }

        public void Connect()
        {
            if (this.client == null)
                throw new HandledException("ftp client is null");

            // Returns early when already connected, so every operation can call it without opening
            // a second session.
            if (this.client.IsConnected)
                return;

            this.client.Connect();
        }
        private void SetWorkingDirectory(string newWorkingDirectory = null)
        {
            this.Connect();

            if (!string.IsNullOrEmpty(newWorkingDirectory))
                this.workingDirectory = newWorkingDirectory;

            // With no working directory configured, the session stays in the server's default
            // directory.
            if (string.IsNullOrEmpty(this.workingDirectory))
                return;

            // A relative setting is made absolute, so "out/" becomes "/out/".
            if (!Path.IsPathRooted(this.workingDirectory))
                this.workingDirectory = "/" + this.workingDirectory;

            // The comparison ignores case; only a mismatch leads to the create and change steps.
            if (this.client.WorkingDirectory.Equals(this.workingDirectory, StringComparison.OrdinalIgnoreCase))
                return;
            // Passing false keeps the session open for the ChangeDirectory call that follows.
            this.CreateDirectory(this.workingDirectory, false);

            this.client.ChangeDirectory(this.workingDirectory);
        }
        public void UploadFile(string filePath, string relativePath = null, Action<double> progress = null)
        {
            // Connect runs before the empty-path check, and the finally block disconnects even
            // when nothing is uploaded.
            this.Connect();
            try
            {
                if (string.IsNullOrEmpty(filePath))
                    return;

                SetWorkingDirectory();

                string fileName = (new FileInfo(filePath)).Name;
                // The remote path is relative to the working directory just set: relativePath "in"
                // and "C:\tmp\a.txt" give "in/a.txt".
                string filePathPlusName = Path.Combine(relativePath ?? string.Empty, fileName).Replace('\\', '/');

                using (StreamReader reader = new StreamReader(filePath))
                {
                    // The callback reports bytes uploaded so far, not a percentage as in
                    // FTPClient.
                    client.UploadFile(reader.BaseStream, filePathPlusName, (ulong p) => progress?.Invoke(Convert.ToDouble(p)));
                }
            }
            finally
            {
                this.Disconnect();
            }
        }

        public string DownloadFile(string relativeFilePath, string destinationPath, Action<double> progress = null)
        {
            if (string.IsNullOrEmpty(relativeFilePath))
                throw new ArgumentNullException(nameof(relativeFilePath));

            if (string.IsNullOrEmpty(destinationPath))
                throw new ArgumentNullException(nameof(destinationPath));

            this.Connect();

            try
            {
                SetWorkingDirectory();

                string stripPath = string.Concat(relativeFilePath.Split('*'));
                string stripFileName = new FileInfo(stripPath).Name;
                string directory = stripPath.Replace(stripFileName, string.Empty);
                // The local name is derived as in FTPClient, so "in/a.txt" is saved as
                // destinationPath\a.txt. The remote path is passed unchanged, so a '*' in it is
                // not expanded.
                string fileName = directory == null || directory == string.Empty ? stripFileName : relativeFilePath.Replace(directory, string.Empty);

                string filePath = Path.Combine(destinationPath, fileName);
                // File.Create overwrites an existing local file; the progress callback receives
                // bytes downloaded.
                using (FileStream fileStream = File.Create(filePath))
                {
                    client.DownloadFile(relativeFilePath, fileStream, (ulong p) => progress?.Invoke(Convert.ToDouble(p)));
                }
                return filePath;
            }
            finally
            {
                this.Disconnect();
            }
        }
        public void CreateDirectory(string path, bool shouldDisconnect = true)
        {
            this.Connect();
            try
            {
                // An empty path does nothing, but the finally block still disconnects when
                // shouldDisconnect is true.
                if (string.IsNullOrEmpty(path))
                    return;

                if (!this.client.Exists(path))
                {
                    this.client.CreateDirectory(path);
                }
            }
            finally
            {
                if (shouldDisconnect)
                    this.Disconnect();
            }
        }
        public void Disconnect()
        {
            // Does nothing when there is no client or no open session, so the finally blocks can
            // call it repeatedly.
            if (this.client == null)
                return;

            if (this.client.IsConnected)
                this.client.Disconnect();
        }

        private static void HandleKeyEvent(object sender, AuthenticationPromptEventArgs e, string ftpPassword)
        {
            foreach (var prompt in e.Prompts)
            {
                // Every prompt whose text contains "Password:", ignoring case, is answered with
                // the password; other prompts are left unanswered.
                if (prompt.Request.IndexOf("Password:", StringComparison.InvariantCultureIgnoreCase) != -1)
                {
                    prompt.Response = ftpPassword;
                }
            }
        }

        public FTPFile[] Listfiles(string path, Predicate<FTPFile> searchPredicate = null, bool shouldDisconnect = true)
        {
            // An empty path returns no entries without connecting.
            if (string.IsNullOrEmpty(path))
                return new FTPFile[0];

            this.Connect();
            // Made absolute, so "in" is listed as "/in", independent of the working directory.
            if (!Path.IsPathRooted(path))
                path = "/" + path;
            this.SetWorkingDirectory();

            // Unlike FTPClient, these entries carry the server's file type and last write time.
            var files = this.client.ListDirectory(path).Select(el => new FTPFile(el.Name, el.FullName, el.IsRegularFile, el.LastWriteTime))
                .Where(el => searchPredicate?.Invoke(el) ?? true).ToArray();
            if (shouldDisconnect)
                this.Disconnect();
            return files;
        }
        public void DeleteFiles(string directoryPath, string fileExtension, List<string> exceptions = null)
        {
            try
            {
                this.Connect();
                this.SetWorkingDirectory();
                Predicate<FTPFile> predicate = (el) => el.IsFile;
                if (!string.IsNullOrEmpty(fileExtension))
                {
                    // Only regular files are kept, and the extension may be given with or without
                    // a dot: "csv" and ".csv" both match ".CSV".
                    predicate = (el) => el.IsFile && (el.Extension?.Equals("." + fileExtension.TrimStart('.'), StringComparison.OrdinalIgnoreCase) ?? true);
                }
                // Passing false keeps the session open for the deletes that follow.
                var files = this.Listfiles(directoryPath, predicate, false).ToArray();
                if (exceptions != null && exceptions.Any())
                {
                    files = files.Where(el => !exceptions.Any(ex => ex.Equals(el.Name, StringComparison.OrdinalIgnoreCase))).ToArray();
                }
                for (int i = 0; i < files.Length; i++)
                {
                    // FullName comes from the server listing and is an absolute path.
                    this.client.Delete(files[i].FullName);
                }
            }
            catch (SftpPathNotFoundException)
            {
            }
            finally
            {
                this.Disconnect();
            }
        }
        public void DeleteFile(string path, bool shouldDisconnect = false)
        {
            try
            {
                this.Connect();
                // The path is used as given; this method does not call SetWorkingDirectory.
                this.client.DeleteFile(path);
            }
            finally
            {
                if(shouldDisconnect)
                    this.Disconnect();
            }
        }
        public bool DoesFileExist(string path, string relativePath = null, bool shouldDisconnect = false)
        {
            try
            {
                this.Connect();
                // Unlike FTPClient, the whole of path is kept and placed under relativePath.
                var filePath = Path.Combine(relativePath.IsNullOrWhiteSpace() ? string.Empty : relativePath, path).Replace('\\', '/');
                return this.client.Exists(filePath);
            }
            catch (Exception)
            {
                // Any failure, including a failed connection, is reported as the file not
                // existing.
                return false;
            }
            finally
            {
                if (shouldDisconnect)
                    this.Disconnect();
            }
        }
    }
}
