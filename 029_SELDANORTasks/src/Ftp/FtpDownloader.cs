/*
 * Downloads files from an FTP, FTPS or SFTP server into a new temporary folder under the assembly
 * directory. It returns that folder's path, or null when nothing was fetched or the host type
 * matches no branch. FTP and FTPS fetch RelativePath through FTPClient and, if that throws, try
 * again with fileName combined onto it. SFTP lists RelativePath and downloads each regular file,
 * optionally filtered by fileName used as a wildcard mask. Progress and errors go out through the
 * static Message event, shared by all callers.
 */
using Renci.SshNet;
using Renci.SshNet.Sftp;
using SELDANOR.Common.Extensions;
using SELDANOR.FTP;
using SELDANOR.Logger;
using SELDANOR.Messager;
using SELDANOR.Tasks.Properties;
using System;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

namespace SELDANOR.Tasks.Ftp
{
    public class FtpDownloader
    {
        public delegate void MessageHandler(object source, Message e);
        public static event MessageHandler Message;

        /// <summary>
        /// fileName has two roles: it is the fallback name for FTP/FTPS, and the wildcard mask for
        /// SFTP when DownloadOnlyIfNameMatchesPattern is set.
        /// </summary>
        public static string DownloadFiles(FtpConnection ftpConnection, bool verbose = false, string fileName = null)
        {
            if (ftpConnection == null) return null;
            // Each call uses a new Guid subfolder of temp, so separate downloads do not mix files.
            // The delete only runs if that folder already exists.
            var tempPath = Path.Combine(AssemblyHelpers.AssemblyDirectory, "temp", Guid.NewGuid().ToString());
            if (Directory.Exists(tempPath))
            {
                Directory.Delete(tempPath, true);
            }
            Directory.CreateDirectory(tempPath);

            // This changes the caller's connection object: EnableSsl becomes true for Ftps and
            // false for every other host type.
            ftpConnection.EnableSsl = false;
            if (ftpConnection.HostType == FtpType.Ftps)
            {
                ftpConnection.EnableSsl = true;
            };

            if (ftpConnection.HostType == FtpType.Ftp || ftpConnection.HostType == FtpType.Ftps)
            {
                SendMessage(Strings.FTPConnecting + ftpConnection.Host);
                string downloadedFile = string.Empty;
                try
                {
                    SendMessage(Strings.FTPDownload + ftpConnection.RelativePath);
                    FTPClient client = new FTPClient(ftpConnection);
                    downloadedFile = client.DownloadFile(ftpConnection.RelativePath, tempPath);
                }
                catch (Exception e)
                {
                    // Only errors other than CantDownloadDirectoryException are logged. In every
                    // case the code then tries RelativePath combined with fileName via
                    // Path.Combine.
                    if (!(e is CantDownloadDirectoryException)) Log.Error(e);
                    try
                    {
                        // With no fileName, the first failure is swallowed and downloadedFile
                        // stays empty, so the method reports no file and returns null. If the
                        // retry fails, that error is logged and rethrown.
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            downloadedFile = new FTPClient(ftpConnection).DownloadFile(Path.Combine(ftpConnection.RelativePath, fileName), tempPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                        throw ex;
                    }
                }

                // An empty result means nothing was saved. Otherwise the folder path, not the file
                // path, is returned, as in the SFTP branch.
                if (string.IsNullOrWhiteSpace(downloadedFile))
                {
                    SendMessage(Strings.FTPNoFile);
                    return null;
                }
                else {
                    return tempPath;
                }
            }
            else if (ftpConnection.HostType == FtpType.Sftp)
            {
                SftpClient client = null;
                try
                {
                    SendMessage(Strings.SFTPCreate);

                    string connection = null;
                    client = SftpConnection.CreateClient(ftpConnection, out connection);

                    client.Connect();
                    SendMessage(Strings.ConnectingTo + connection);

                    SendMessage(Strings.GettingFilesList);

                    // The . and .. entries are removed, and an empty listing ends the call with
                    // null before any download.
                    var directoryFiles = client.ListDirectory(ftpConnection.RelativePath).Where(e => e.Name != "." && e.Name != "..").ToList();
                    if (directoryFiles == null || directoryFiles.Count == 0)
                    {
                        SendMessage(Strings.FTPNoFile);
                        return null;
                    }
                    else
                    {
                        SendMessage(Strings.Found + directoryFiles.Count.ToString() + Strings.FilesOnSFTP);
                    }

                    foreach (var fl in directoryFiles)
                    {
                        // Directories are skipped, so subfolders are not downloaded.
                        if (fl.IsDirectory)
                        {
                            continue;
                        }
                        var localFileName = fl.FullName;
                        if (!fl.IsDirectory)
                        {
                            localFileName = fl.FullName.Split('/').Last();
                        }

                        // Leading separators are trimmed from a name that is still rooted, because
                        // Path.Combine would otherwise return that rooted name and drop tempPath.
                        if (Path.IsPathRooted(localFileName))
                        {
                            localFileName = localFileName.TrimStart(Path.DirectorySeparatorChar);
                            localFileName = localFileName.TrimStart('/');
                        };

                        var localFilePath = Path.Combine(tempPath, localFileName);
                        // A file whose resolved path falls outside tempPath, such as one whose
                        // name contains .. segments, is skipped rather than written.
                        if (!IsInsideFolder(tempPath, localFilePath))
                        {
                            continue;
                        }

                        // When DownloadOnlyIfNameMatchesPattern is off, every file is taken.
                        // Otherwise only names matching fileName as a mask are taken, e.g. *.csv
                        // matches a.csv but not a.txt.
                        if (!ftpConnection.DownloadOnlyIfNameMatchesPattern || FitsMask(localFileName, fileName))
                        {
                            SendMessage(Strings.Downloading + fl.Name + "...");
                   
                            // File.Create overwrites any local file with the same name.
                            using (var fs = File.Create(localFilePath))
                            {
                                client.DownloadFile(fl.FullName, fs);
                            }
                        }
                    }
                    // The folder path is returned even when the mask matched no file.
                    return tempPath;
                }
                catch (Exception e)
                {
                    // Errors here are sent through Message rather than thrown, so control falls
                    // through to return null. verbose sends the stack trace instead of the
                    // combined messages.
                    if (verbose)
                    {
                        SendMessage(e.StackTrace, LogType.Error);
                    }
                    else
                    {
                        SendMessage(e.GetAllMessages(), LogType.Error);
                    }
                }
                finally
                {
                    // Runs on every exit from the SFTP branch, including the early return. It
                    // disconnects only a connected client and disposes any created client.
                    if (client != null && client.IsConnected)
                        client.Disconnect();
                    if (client != null)
                        client.Dispose();
                }
            }

            return null;
        }


        private static bool IsInsideFolder(string folder, string path)
        {
            // The root gets exactly one trailing separator, so a sibling such as temp\abc2 does
            // not pass as inside temp\abc. The comparison ignores case.
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private static bool FitsMask(string fileName, string fileMask)
        {
            // Turns the mask into an anchored regex: a dot becomes a literal dot, * becomes any
            // run of characters, and ? becomes one character. For example, data_?.csv becomes
            // ^data_.[.]csv$.
            Regex mask=new Regex("^" + fileMask
                .Replace(".","[.]")
                .Replace("*",".*")
                .Replace("?",".") + "$");
            return mask.IsMatch(fileName);
        }

        private static void SendMessage(string message, LogType type = LogType.Info, string fileName = null, bool isLast = false)
        {
            // Blank messages are dropped, and nothing is sent when no handler is subscribed.
            if (string.IsNullOrWhiteSpace(message))
                return;
            if (Message != null)
                Message(typeof(FtpDownloader), new Message { LogMessage = message, LogType = type, FileName = fileName, IsLast = isLast });
        }
    }
}
