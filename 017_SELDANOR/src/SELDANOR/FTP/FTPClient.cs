/*
 * Implements IFTPClient over FTP or FTPS with FtpWebRequest, building a fresh request for each
 * operation in CreateFTPRequest from Host, WorkingDirectory and a relative path. Connect and
 * Disconnect do nothing, and the shouldDisconnect arguments have no effect, because each operation
 * opens and closes its own response. Assigning ConnectionInfo in the constructor creates the
 * credentials. When ValidateCertificate is false, it also registers the host with a process-wide
 * certificate callback. DownloadFile lists the target directory to resolve a '*' pattern to the
 * last matching name, asks for that file's size, then streams it to disk in BufferSize chunks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using SELDANOR.Common.Extensions;

namespace SELDANOR.FTP
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class FTPClient : IFTPClient
    {
        public FTPClient()
        {
        }

        /// <param name="host">ftp://your_domain.example/ </param>
        public FTPClient(string host, string username = null, string password = null) : this(new FtpConnectionInfo(host, username, password))
        {
        }
        /// <summary>
        /// These checks run before the ConnectionInfo setter, which parses Host as a Uri when
        /// certificate validation is off.
        /// </summary>
        public FTPClient(FtpConnectionInfo connectionInfo)
        {
            if (connectionInfo == null)
                throw new ArgumentNullException(nameof(connectionInfo));

            if (connectionInfo.Host == null)
                throw new ArgumentNullException(nameof(connectionInfo.Host));

            ConnectionInfo = connectionInfo;
        }
        private FtpConnectionInfo connectionInfo;

        /// <summary>
        /// Captured once when the instance is created; Listfiles stamps every entry with this time
        /// because a name listing carries no timestamps.
        /// </summary>
        private DateTime Now = DateTime.Now;
        /// <summary>
        /// Static, so it is shared by every FTPClient in the process; hosts are only ever added and
        /// are compared ignoring case.
        /// </summary>
        private static readonly HashSet<string> hostsWithoutCertificateCheck = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public FtpConnectionInfo ConnectionInfo
        {
            get { return connectionInfo; }
            private set
            {
                connectionInfo = value;
                networkCredentials = new NetworkCredential(connectionInfo.Username, connectionInfo.Password);
                // ValidateCertificate is nullable, and only an explicit false registers the host;
                // null and true leave the default validation.
                if (connectionInfo.ValidateCertificate == false)
                {
                    // only FTP connections to such hosts skip the check (.NET Framework passes the FtpWebRequest, Mono the host name); other connections are validated as usual
                    lock (hostsWithoutCertificateCheck) hostsWithoutCertificateCheck.Add(new Uri(connectionInfo.Host).Host);
                    // The callback is process-wide and is reassigned for each such connection;
                    // because it reads the shared set, hosts registered earlier keep being
                    // accepted.
                    ServicePointManager
                    .ServerCertificateValidationCallback =
                    new RemoteCertificateValidationCallback(
                        delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
                        {
                            lock (hostsWithoutCertificateCheck)
                                return errors == SslPolicyErrors.None || hostsWithoutCertificateCheck.Contains((sender as FtpWebRequest)?.RequestUri.Host ?? sender as string);
                        }
                    );
                }
            }
        }

        public IWebProxy Proxy { get; set; }

        public bool IsSFTP => false;

        /// <summary>
        /// 262144 bytes (256 KiB) per read and write in DownloadFile and UploadFile.
        /// </summary>
        public int BufferSize = 262144;
        /// <summary>
        /// 3600000 ms, one hour; applied as the ReadTimeout of the upload request stream.
        /// </summary>
        public int DefaultTimeOut = 3600000;

        /// <summary>
        /// Non-null by default; setting it to null makes CreateFTPRequest skip the TCP keep-alive
        /// setup.
        /// </summary>
        public KeepAlive KeepAlive { get; set; } = new KeepAlive();

        /// <param name="relativeFilePath">/path/file.txt</param>
        public void DeleteFile(string relativeFilePath, bool shouldDisconnect = false)
        {
            // A null or blank path returns without contacting the server.
            if (relativeFilePath.IsNullOrWhiteSpace())
                return;
            // GetResponse throws a WebException when the server refuses the command; the response
            // is closed at once because only its success matters.
            var request = CreateFTPRequest(relativeFilePath, WebRequestMethods.Ftp.DeleteFile);
            ((FtpWebResponse)request.GetResponse()).Close();
        }

        /// <param name="relativeFilePath">relative path that includes file name</param>
        public void RenameFile(string relativeFilePath, string fileName)
        {
            if (relativeFilePath == null || fileName == null)
                return;
            var request = CreateFTPRequest(relativeFilePath, WebRequestMethods.Ftp.Rename);
            // Sent as given; unlike the source path, it is not prefixed with WorkingDirectory.
            request.RenameTo = fileName;
            ((FtpWebResponse)request.GetResponse()).Close();
        }

        /// <param name="directoryPath"> /subFolder/subfolder2 </param>
        public void CreateDirectory(string directoryPath, bool shouldDisconnect = true)
        {
            if (directoryPath == null)
                return;
            // Creates one level at a time: "/a/b" becomes ["a","b"], so "a/" is checked and made
            // before "a/b/".
            string[] directoryDataArray = directoryPath.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
            string previousPath = string.Empty;
            foreach (var path in directoryDataArray)
            {
                // Lists the parent built so far, starting with the working directory itself for
                // the first segment, and keeps only the last '/'-segment of each entry for the
                // comparison.
                var directoryResult = ListDirectory(previousPath);
                List<string> listDir = new List<string>();
                foreach (var directory in directoryResult)
                {
                    var dirData = directory.Split(new string[] { "/" }, StringSplitOptions.None);
                    if (dirData != null && dirData.Length != 0)
                    {
                        listDir.Add(dirData[dirData.Length - 1]);
                    }
                }

                // The trailing '/' lets the next segment append directly, giving "a/", then
                // "a/b/".
                previousPath = previousPath + path + "/";

                // The comparison is case-sensitive, and MKD is sent only when the segment is
                // absent from the parent listing.
                if (!listDir.Contains(path))
                {
                    var response = ((FtpWebResponse)CreateFTPRequest(previousPath, WebRequestMethods.Ftp.MakeDirectory).GetResponse());
                    response.Close();
                }
            }
        }

        /// <param name="directoryPath">relative</param>
        /// <returns> list of file paths</returns>
        public List<string> ListDirectory(string directoryPath)
        {
            // NLST returns bare names, one per line, and the loop reads them until Peek reports
            // the end of the stream.
            var request = CreateFTPRequest(directoryPath, WebRequestMethods.Ftp.ListDirectory);
            var response = (FtpWebResponse)request.GetResponse();
            var responseStream = response.GetResponseStream();
            var reader = new StreamReader(responseStream);
            var files = new List<string>();

            while (reader.Peek() != -1)
            {
                var fileLine = reader.ReadLine();
                if (!string.IsNullOrEmpty(fileLine))
                {
                    // Keeps only the name part of each line and prefixes directoryPath, with
                    // backslashes turned into '/': for "in", the line "a.txt" gives "in/a.txt".
                    var filePath = Path.Combine(directoryPath, new FileInfo(fileLine).Name).Replace('\\', '/');
                    files.Add(filePath);
                }
            }
            reader.Close();
            responseStream.Close();
            response.Close();
            return files;
        }

        public string DownloadFile(string relativeFilePath, string destinationPath = null, Action<double> progress = null)
        {
            if (relativeFilePath == null)
                return null;

            // An empty destination means the process's current directory.
            if (destinationPath == null || destinationPath == string.Empty)
                destinationPath = Directory.GetCurrentDirectory();

            // A path with no extension is treated as a directory and refused; "data.*" passes
            // because its extension is ".*".
            if (Path.GetExtension(relativeFilePath) == "")
                throw new CantDownloadDirectoryException();

            // Removes every '*' so the directory can be split from the name. For
            // "in/report_*.csv": stripPath is "in/report_.csv", directory is "in/", and fileName
            // is "report_*.csv".
            string stripPath = string.Concat(relativeFilePath.Split('*'));
            string stripFileName = new FileInfo(stripPath).Name;
            string directory = stripPath.Replace(stripFileName, string.Empty);
            string fileName = directory == null || directory == string.Empty ? stripFileName : relativeFilePath.Replace(directory, string.Empty);

            WebResponse response = null;
            StreamReader reader = null;
            List<string> fileList = new List<string>();
            try
            {
                // The request is built with the default method and then switched to NLST on the
                // directory to collect candidate names.
                FtpWebRequest listRequest = CreateFTPRequest(directory, WebRequestMethods.Ftp.DownloadFile);
                listRequest.Method = WebRequestMethods.Ftp.ListDirectory;
                response = listRequest.GetResponse();
                reader = new StreamReader(response.GetResponseStream());
                string line = reader.ReadLine();
                while (line != null)
                {
                    fileList.Add(Path.GetFileName(line));
                    line = reader.ReadLine();
                }
            }
            finally
            {
                if (reader != null) reader.Close();
                if (response != null) response.Close();
            }


            // Builds an anchored, case-insensitive pattern in which only '*' is a wildcard (".*");
            // "report_*.csv" matches "Report_7.CSV" but not "old_report_7.csv".
            Regex regex = new Regex("^" + Regex.Escape(fileName.ToLower()).Replace(@"\*", ".*") + "$");
            List<string> matchingFiles = new List<string>();
            foreach (string fileItem in fileList)
            {
                if (regex.IsMatch(fileItem.ToLower())) matchingFiles.Add(fileItem);
            }
            // After sorting, the last match wins: from "report_1.csv" and "report_2.csv",
            // "report_2.csv" is downloaded, keeping its server casing.
            matchingFiles.Sort();
            string lastMatchingFile = null;
            if (matchingFiles.Count > 0)
            {
                lastMatchingFile = matchingFiles[matchingFiles.Count - 1];
            }

            // With no match, fileName and relativeFilePath keep their original text and the
            // requests below use them unchanged.
            if (lastMatchingFile != null)
            {
                fileName = lastMatchingFile;
                relativeFilePath = Path.Combine(directory, fileName);
            }

            // The SIZE result is used only to compute the progress percentage.
            long totalBytes = GetFileSize(fileName, directory);
            string filePath = Path.Combine(destinationPath, fileName);

            FileStream fileStream = null;
            Stream ftpStream = null;
            FtpWebResponse downloadResponse = null;
            try
            {
                downloadResponse = (FtpWebResponse)CreateFTPRequest(relativeFilePath, WebRequestMethods.Ftp.DownloadFile).GetResponse();
                ftpStream = downloadResponse.GetResponseStream();

                // FileMode.Create overwrites any existing local file of that name.
                fileStream = new FileStream(filePath, FileMode.Create);

                byte[] buffer = new byte[BufferSize];
                int readCount = ftpStream.Read(buffer, 0, BufferSize);
                long readTotalCount = 0;
                // The loop ends when Read returns 0. Progress is reported after the next read, as
                // the share written so far: 524288 of 1048576 bytes gives 50.
                while (readCount > 0)
                {
                    fileStream.Write(buffer, 0, readCount);
                    readTotalCount += readCount;
                    readCount = ftpStream.Read(buffer, 0, BufferSize);
                    if (progress != null)
                    {
                        double percent = 100d * readTotalCount / totalBytes;
                        progress(percent);
                    }
                }
                if (progress != null)
                {
                    // Reported once more after the loop so a listener always ends on 100.
                    progress(100);
                }

            }
            finally
            {
                if (fileStream != null) fileStream.Close();
                if (ftpStream != null) ftpStream.Close();
                if (downloadResponse != null) downloadResponse.Close();
            }
            return filePath;
        }
        public long GetFileSize(string fileName, string relativePath = null)
        {
            if (fileName == null)
                return 0;

            // A blank relativePath leaves fileName as the whole path; otherwise the two are
            // combined and CreateFTPRequest later turns backslashes into '/'.
            string filePath = (relativePath == null || relativePath == string.Empty) ? fileName : Path.Combine(relativePath, fileName);
            var request = CreateFTPRequest(filePath, WebRequestMethods.Ftp.GetFileSize);
            var response = (FtpWebResponse)request.GetResponse();
            // ContentLength of a SIZE response holds the remote file length in bytes.
            long resultValue = response.ContentLength;
            response.Close();
            return resultValue;
        }

        public void UploadFile(string filePath, string relativePath = null, Action<double> progress = null)
        {
            if (string.IsNullOrEmpty(filePath))
                return;

            string fileName = (new FileInfo(filePath)).Name;
            // The upload keeps the local file name and places it under relativePath:
            // "C:\tmp\a.txt" with "out" becomes "out/a.txt" on the server.
            string dstFilePath = Path.Combine(relativePath ?? string.Empty, fileName);

            // The request stream is opened before the local file; disposal runs in reverse order,
            // closing the local file first and then the upload stream.
            using (Stream fileStream = CreateFTPRequest(dstFilePath, WebRequestMethods.Ftp.UploadFile).GetRequestStream())
            using (FileStream srcFileStream = new FileStream(filePath, FileMode.Open))
            {
                fileStream.ReadTimeout = DefaultTimeOut;

                byte[] bytes = new byte[BufferSize];
                int readCount = srcFileStream.Read(bytes, 0, BufferSize);
                long readTotalCount = 0;
                while (readCount != 0)
                {
                    fileStream.Write(bytes, 0, readCount);
                    readTotalCount += readCount;
                    readCount = srcFileStream.Read(bytes, 0, BufferSize);
                    // Percent of the local file length, reported after each further read: 262144
                    // of 1048576 bytes gives 25, and the final call gives 100.
                    progress?.Invoke(100d * readTotalCount / srcFileStream.Length);
                }
            }
        }

        NetworkCredential networkCredentials;
        private FtpWebRequest CreateFTPRequest(string relativePath, string method = WebRequestMethods.Ftp.DownloadFile)
        {
            // Leading '/' characters are removed because Path.Combine drops its first argument
            // when the second is rooted, which would lose Host and WorkingDirectory.
            relativePath = relativePath?.TrimStart(new[] { '/' });

            var request = (FtpWebRequest)WebRequest.Create(Path.Combine(ConnectionInfo.Host, Path.Combine(ConnectionInfo.WorkingDirectory.TrimStart('/'), relativePath ?? string.Empty)).Replace('\\', '/'));

            if (networkCredentials != null)
                request.Credentials = networkCredentials;

            // Binary mode and passive mode are set on every request, whatever the operation.
            request.UseBinary = true;
            request.UsePassive = true;
            request.Method = method;
            request.Proxy = this.Proxy;
            request.EnableSsl = this.ConnectionInfo.EnableSsl;
            if (this.KeepAlive != null)
            {
                request.KeepAlive = true;
                // Keep-alive is set on the ServicePoint, which FtpWebRequest shares among requests
                // to the same endpoint.
                request.ServicePoint.SetTcpKeepAlive(
                    true,
                    this.KeepAlive.TimeMilliseconds,
                    this.KeepAlive.IntervalMilliseconds
                );
            }
            return request;
        }

        public void Connect()
        {
        }

        public void Disconnect()
        {
        }


        public FTPFile[] Listfiles(string path, Predicate<FTPFile> searchPredicate = null, bool shouldDisconnect = false)
        {
            // Every entry is marked as a file and dated with Now: for path "in", the name "a.txt"
            // becomes FTPFile("a.txt", "in/a.txt", true, Now). A null predicate keeps all entries.
            return this.ListDirectory(path).ConvertAll(el => new FTPFile(new FileInfo(el).Name, el, true, this.Now))
                .FindAll(el => searchPredicate?.Invoke(el) ?? true).ToArray();
        }
        public void DeleteFiles(string directoryPath, string fileExtension, List<string> exceptions = null)
        {
            // Keeps entries whose extension equals "." + fileExtension ignoring case, then drops
            // those whose name is listed in exceptions, also ignoring case. With "csv" and
            // exceptions ["keep.csv"], "a.CSV" is deleted and "keep.csv" stays.
            var files = new List<FTPFile>(Listfiles(directoryPath, el => el != null && (el.Extension?.Equals($".{fileExtension}", StringComparison.OrdinalIgnoreCase) ?? true), false)).Except(e => exceptions != null && exceptions.Any(ex => ex.Equals(e.Name, StringComparison.OrdinalIgnoreCase))).ToArray();
            for (int i = 0; i < files.Length; i++)
            {
                // FullName already carries directoryPath as listed, so DeleteFile resolves it
                // against the same working directory.
                this.DeleteFile(files[i].FullName, false);
            }
        }
        public bool DoesFileExist(string path, string relativePath = null, bool shouldDisconnect = false)
        {
            // Only the file name part of path is kept and is placed under relativePath.
            string fileName = new FileInfo(path).Name;
            string fileRelativeFilePath = Path.Combine(relativePath.IsNullOrWhiteSpace() ? string.Empty : relativePath, fileName);
            // Existence is probed with MDTM; a successful reply means the file is there.
            var request = CreateFTPRequest(fileRelativeFilePath, WebRequestMethods.Ftp.GetDateTimestamp);
            try
            {
                request.GetResponse().Close();
            }
            catch (WebException ex)
            {
                FtpWebResponse response = (FtpWebResponse)ex.Response;
                // Replies 550 (file unavailable) and 450 (file busy) count as missing. Any other
                // failure, including one with no response, is rethrown.
                if (response != null && (response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailableOrBusy ||
                    response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable))
                {
                    //does not exist
                    return false;
                }
                throw;
            }

            return true;
        }
    }
    /// <summary>
    /// Thrown by DownloadFile when the requested path has no extension.
    /// </summary>
    public class CantDownloadDirectoryException : Exception
    {

    }
}
