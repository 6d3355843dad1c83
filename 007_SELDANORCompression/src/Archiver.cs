/*
 * Packs a folder tree into a zip archive with Ionic.Zip, optionally password-protected, and
 * unpacks one again. CreateArchive walks every file under the folder that matches the pattern,
 * works out its relative folder, skips it if its relative path is in the ignore list, and
 * otherwise adds it under that folder. ExtractArchive checks that every entry resolves inside the
 * target folder before anything is written.
 */
using System.IO;
using Ionic.Zip;
using SELDANOR.Common.Extensions;
using System.Linq;

namespace SELDANOR.Compression
{
    public class Archiver
    {
        public static void CreateArchive(
           string folderPath,
           string outputFilePath,
           System.Collections.Generic.List<string> entriesToIgnore = null,
            string searchPattern = "*.*",
           bool usePassword = false,
           string password = null)
        {
            using (var archive = new ZipFile())
            {
                if (usePassword && !string.IsNullOrEmpty(password))
                {
                    archive.Password = password;
                }

                // A relative folder or one with a trailing separator would not match the full
                // DirectoryName of its files below.
                folderPath = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

                foreach (var filePath in Directory.GetFiles(folderPath, searchPattern, SearchOption.AllDirectories))
                {
                    var FI = new FileInfo(filePath);

                    var folderName = FI.DirectoryName.Replace(folderPath, string.Empty);

                    if (!folderName.IsNullOrWhiteSpace())
                    {
                        folderName = folderName.Substring(1);
                    }

                    // Builds the key matched against the ignore list, such as "sub\x\a.txt", or
                    // just "a.txt" for a top-level file. Matching ignores case and treats '/' as
                    // '\'.
                    var entryToSearchFor = (folderName.IsNullOrWhiteSpace() ? string.Empty : folderName.Replace('/', '\\') + "\\") + FI.Name;

                    //Ignore this entry on compression 
                    if (entriesToIgnore == null || !(entriesToIgnore.Any(el => el.Replace('/', '\\').Equals(entryToSearchFor, System.StringComparison.InvariantCultureIgnoreCase))))
                    {
                        archive.AddFile(filePath, folderName);
                    }
                }

                archive.Save(outputFilePath);
            }
        }

        public static string ExtractArchive(string archivePath, string extractPath)
        {
            if (archivePath.IsNullOrWhiteSpace() || !File.Exists(archivePath))
            {
                // A missing or blank archive path yields null rather than an exception.
                return null;
            }

            if (extractPath.IsNullOrWhiteSpace())
            {
                extractPath = new FileInfo(archivePath).Directory.FullName;
            }

            using (var archive = new ZipFile(archivePath))
            {
                var basePath = Path.GetFullPath(extractPath);
                // The trailing separator stops a sibling such as C:\out2 from passing as inside
                // C:\out.
                var basePrefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString())
                    ? basePath
                    : basePath + Path.DirectorySeparatorChar;

                // All entries are checked first, so one escaping entry aborts extraction before
                // any file is written.
                foreach (var entry in archive.Entries)
                {
                    var targetPath = Path.GetFullPath(Path.Combine(basePath, entry.FileName));
                    if (!targetPath.StartsWith(basePrefix, System.StringComparison.OrdinalIgnoreCase)
                        && !string.Equals(targetPath, basePath, System.StringComparison.OrdinalIgnoreCase))
                    {
                        throw new IOException("Archive entry '" + entry.FileName + "' would be extracted outside of the target folder.");
                    }
                }

                archive.ExtractAll(extractPath, ExtractExistingFileAction.OverwriteSilently);
            }
            // Returns the folder as passed or defaulted, not its full path.
            return extractPath;
        }
    }
}
