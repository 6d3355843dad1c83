using SELDANOR.Security;
using System.IO;

namespace SELDANOR.Deploy.Soldavik
{
    /// <summary>
    /// Files of the work folder: relative names are resolved against the download folder.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Creates the work folders the engines write to.
        /// </summary>
        public static void InitializeFolders()
        {
            Directory.CreateDirectory(Configuration.DownloadPath);
            Directory.CreateDirectory(Configuration.DownloadedScriptsFolder);
            Directory.CreateDirectory(Configuration.DatabasePackageFolder);
            Directory.CreateDirectory(Configuration.ReportsFolder);
            Directory.CreateDirectory(Configuration.LicenseFolder);
        }

        private static string GetFullPath(string fileName)
        {
            return Path.Combine(Configuration.DownloadPath, fileName);
        }

        public static Stream GetFile(string fileName)
        {
            var path = GetFullPath(fileName);
            return File.Exists(path) ? File.OpenRead(path) : null;
        }

        public static long GetFileSize(string fileName)
        {
            var path = GetFullPath(fileName);
            return File.Exists(path) ? new FileInfo(path).Length : 0;
        }

        public static void DeleteFile(string filePath)
        {
            var path = GetFullPath(filePath);
            if (File.Exists(path))
                File.Delete(path);
        }

        /// <summary>
        /// SHA-256 of the file content, as the package hashes are computed.
        /// </summary>
        public static string GetBetterFileHash(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return new HashService(HashServiceProviderEnum.SHA256).Encrypt(stream);
            }
        }
    }
}
