/*
 * Common contract that ClientFactory returns, implemented by FTPClient and SftpConnection. When a
 * method is called through this interface, the default arguments declared here apply. Listfiles
 * therefore defaults shouldDisconnect to false even where SftpConnection declares true.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
namespace SELDANOR.FTP
{
    public interface IFTPClient
    {
        bool IsSFTP { get; }

        void Connect();

        void UploadFile(string filePath, string relativePath = null, Action<double> progress = null);

        /// <summary>
        /// destinationPath has no default here, so callers using the interface must always supply
        /// it.
        /// </summary>
        string DownloadFile(string relativeFilePath, string destinationPath, Action<double> progress = null);

        void CreateDirectory(string path, bool shouldDisconnect = true);

        void Disconnect();

        FTPFile[] Listfiles(string path, Predicate<FTPFile> searchPredicate = null, bool shouldDisconnect = false);

        void DeleteFiles(string directoryPath, string fileExtension, List<string> exceptions = null);

        void DeleteFile(string path, bool shouldDisconnect = false);

        bool DoesFileExist(string path, string relativePath = null, bool shouldDisconnect = false);
    }
}
