/*
 * Uploads a set of local files to an FTP, FTPS or SFTP server. ReadConfiguration validates the
 * connection settings and substitutes task parameters into host, user and password. It builds the
 * file list either by matching a name pattern in a folder or from an explicit Files element.
 * Execute then hands each file to FtpUploader, relaying the uploader's messages through this
 * operation's Message event, and records success or the caught exception in an
 * UploadToFTPOperationResult.
 */
using SELDANOR.CSharp.Attributes;
using SELDANOR.Logger;
using SELDANOR.Tasks.Calls;
using SELDANOR.Tasks.Entities;
using SELDANOR.Tasks.Ftp;
using SELDANOR.Tasks.Operations.Results;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using SELDANOR.Common;
using System.IO;

namespace SELDANOR.Tasks.Operations
{
    [OperationInfo(DisplayName = "Upload to FTP", IsShown = true)]
    public class UploadToFTPOperation : Operation
    {
        [Container]
        public UploadToFTP UploadToFTP;

        public UploadToFTPOperation(XmlNode configuration, Task task)
            : base(configuration, task)
        {
        }

        public override BaseOperationResult Execute(Dictionary<string, Stream> fileStreams = null)
        {
            var result = new UploadToFTPOperationResult();

            // The list can be empty even after configuration passed, for instance when only one of
            // FilePatternName and FolderPath was given, or no file matched the pattern; that case
            // ends here with an exception, not a result.
            if (UploadToFTP.Files == null || UploadToFTP.Files.Count == 0)
            {
                throw new Exception("Files list is empty");
            }

            // The relay is attached to FtpUploader's Message event only while files upload. Every
            // exception in the loop is caught, so the removal below is reached after failures too.
            FtpUploader.Message += CallSendMessageFromAnotherHandler;
            try
            {
                // Files upload in list order, and the first failure ends the loop, so the
                // remaining files are not attempted.
                foreach (var file in UploadToFTP.Files)
                {
                    FtpUploader.UploadToFtp(UploadToFTP.FTPConnection,file,this.Task.Verbose);
                }
                result.Result = "Uploaded files successfully";
                result.Report = new BaseOperationReport
                {
                    Content = result.Result
                };
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // Failure is reported through result.Exception rather than rethrown, and Result is
                // still assigned below.
                result.Exception = ex;
            }

            FtpUploader.Message -= CallSendMessageFromAnotherHandler;
            Result = result;

            Log.Info("Operation finished!");
            return result;
        }

        public override void ReadConfiguration()
        {
            // Host type, host, username and password are all required; the other settings may be
            // blank.
            UploadToFTP = new UploadToFTP();
            var hostType = XmlHelper.GetInnerText(Configuration, "//HostType");
            var host = XmlHelper.GetInnerText(Configuration, "//Host");
            var username = XmlHelper.GetInnerText(Configuration, "//Username");
            var password = XmlHelper.GetInnerText(Configuration, "//Password");
            var encryptedSSL = XmlHelper.GetInnerText(Configuration, "//UseSSL");
            var relativePath = XmlHelper.GetInnerText(Configuration, "//RelativePath");
            var privateKeyPath = XmlHelper.GetInnerText(Configuration, "//PrivateKeyPath");
            var upload = XmlHelper.GetInnerText(Configuration, "//Upload");
            var namePattern = XmlHelper.GetInnerText(Configuration, "//FilePatternName");
            var folderPath = XmlHelper.GetInnerText(Configuration, "//FolderPath");

            if (string.IsNullOrWhiteSpace(hostType) ||
                string.IsNullOrWhiteSpace(host) ||
                string.IsNullOrWhiteSpace(username) ||
                string.IsNullOrWhiteSpace(password))
            {
                throw new Exception("Missing parameters to construct ftp connection!");
            }

            // HostType must parse to an FtpType other than None; FtpType.None is also the fallback
            // passed to ParseEnum.
            var ftpType = EnumUtil.ParseEnum<FtpType>(hostType, FtpType.None);
            if (ftpType == FtpType.None)
            {
                throw new Exception("Please specify the host type! (Ftp, Ftps, Sftp)");
            }

            var fileList = Configuration.SelectSingleNode("//Files");
            // Passes when a Files element exists or at least one of FilePatternName and FolderPath
            // is set; the list itself is built further down.
            if (fileList == null && string.IsNullOrWhiteSpace(namePattern) && string.IsNullOrWhiteSpace(folderPath))
            {
                throw new Exception("No files to upload!");
            }

            // Placeholders such as [FTPHost] are replaced only when the task defines that
            // parameter; otherwise the text stays as configured.
            if (this.Task.Parameters.ContainsKey("FTPHost"))
            {
                host = host.Replace("[FTPHost]", this.Task.Parameters["FTPHost"].Value.ToString());
            }
            if (this.Task.Parameters.ContainsKey("FTPUser"))
            {
                username = username.Replace("[FTPUser]", this.Task.Parameters["FTPUser"].Value.ToString());
            }
            if (this.Task.Parameters.ContainsKey("FTPPassword"))
            {
                password = password.Replace("[FTPPassword]", this.Task.Parameters["FTPPassword"].Value.ToString());
            }

            var param = this.Task.Parameters.ContainsKey("WorkingDirectory") ? this.Task.Parameters["WorkingDirectory"] : null;
            
            if (UploadToFTP.Files == null)
            {
                UploadToFTP.Files = new List<string>();
            }

            // Pattern matching takes precedence: when both FilePatternName and FolderPath are set,
            // a Files element is ignored. FolderPath is read without subdirectories, and paths are
            // sorted descending by full path before matching.
            if (!string.IsNullOrWhiteSpace(namePattern) && !string.IsNullOrWhiteSpace(folderPath))
            {
                var files = new List<string>();
                files = Directory.GetFiles(folderPath).OrderByDescending(el => el).ToList();

                // The pattern is a regular expression anchored only at the start of the file name:
                // report_ matches report_a.csv but not old_report_a.csv, and a dot in the pattern
                // matches any character.
                var reg = new Regex(@"^" + namePattern);
                foreach (var file in files)
                {
                    //match name of file (without path)
                    if (reg.IsMatch(Path.GetFileName(file)))
                    {
                        UploadToFTP.Files.Add(file);
                    }
                }
            }
            else if (fileList != null)
            {
                // Each child of Files contributes its text as a path, with [WorkingDirectory]
                // replaced when the task has that parameter; the pattern branch gets no such
                // substitution.
                foreach (XmlNode file in fileList.ChildNodes)
                {
                    var filePath = file.InnerText;
                    if (param != null)
                    {
                        filePath = filePath.Replace("[WorkingDirectory]", param.Value.ToString());
                    }
                    UploadToFTP.Files.Add(filePath);
                }
            }
            // UseSSL becomes EnableSsl through DataConverter.ToBoolean with false as its second
            // argument; RelativePath and PrivateKeyPath are passed on as read.
            UploadToFTP.FTPConnection = new FtpConnection
            {
                Host = host,
                HostType = ftpType,
                Username = username,
                Password = password,
                RelativePath = relativePath,
                PrivateKeyPath = privateKeyPath,
                EnableSsl = DataConverter.ToBoolean(encryptedSSL, false)
            };
            // Upload is assigned only when the element has text; otherwise FtpConnection keeps its
            // own default for it.
            if (!string.IsNullOrWhiteSpace(upload))
            {
                var up = DataConverter.ToBoolean(upload, false);
                UploadToFTP.FTPConnection.Upload = up;
            }
        }
    }
}
