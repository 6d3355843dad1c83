/*
 * Moves and clears directory trees. MoveDirectory moves every file into the same relative folder
 * under the target and removes the source only if no file was left behind. DeleteDirectory works
 * recursively and keeps listed exceptions. It reports whether anything was kept, so each parent
 * folder knows it must stay.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace SELDANOR.Common
{
    public class DirectoryHelper
    {
        public static void MoveDirectory(string source, string target, bool overwriteExistingFiles = false)
        {
            // Trailing separators are trimmed so that the folder prefix below matches in both paths.
            var sourcePath = source.TrimEnd('\\', '/', ' ');
            var targetPath = target.TrimEnd('\\', '/', ' ');
            var skipped = false;

            // Only files are listed, so empty folders are not recreated at the target; they vanish
            // when the source is deleted.
            var files = Directory.EnumerateFiles(sourcePath, "*", SearchOption.AllDirectories)
                                 .GroupBy(Path.GetDirectoryName);

            // Move the files, overwriting existing destination files only if requested.
            foreach (var folder in files)
            {
                // Create directory
                var targetFolder = targetPath + folder.Key.Substring(sourcePath.Length);
                // The target folder keeps the relative part: with source C:\a and folder C:\a\x\y,
                // target D:\b gives D:\b\x\y. CreateDirectory makes missing parents and does
                // nothing if the folder exists.
                Directory.CreateDirectory(targetFolder);

                // Move all files
                foreach (var file in folder)
                {
                    var targetFile = Path.Combine(targetFolder, Path.GetFileName(file));
                    var exists = File.Exists(targetFile);

                    // When the target exists and overwriting is off, the file stays in the source,
                    // and the source is then kept.
                    if (exists && overwriteExistingFiles)
                    {
                        File.Delete(targetFile);
                        File.Move(file, targetFile);
                    }
                    else if (!exists)
                    {
                        File.Move(file, targetFile);
                    }
                    else
                    {
                        skipped = true;
                    }
                }
            }

            // Delete old dir
            if (!skipped)
                Directory.Delete(source, true);
        }

        /// <summary>
        /// Returns true when something under path was kept. The top-level call keeps the folder
        /// itself by default; recursive calls pass false so that fully cleared subfolders are
        /// removed.
        /// </summary>
        public static bool DeleteDirectory(string basePath, string path, List<string> exceptions = null, bool onlyContent = true)
        {
            if (string.IsNullOrWhiteSpace(basePath) || string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
                return false;

            // Check for relative path exceptions
            var relativePath = basePath.Length == path.Length ? null : path.Substring(basePath.Length);

            // With basePath C:\root and path C:\root\logs, the relative "\logs" becomes "logs". It
            // is matched against the exceptions case-insensitively with slashes unified, and a
            // match keeps the whole folder.
            if (!string.IsNullOrWhiteSpace(relativePath))
            {
                if (relativePath.StartsWith(@"\") || relativePath.StartsWith("/"))
                {
                    relativePath = relativePath.Substring(1);
                }

                if (exceptions != null && exceptions.Any(el => el.Replace('\\', '/').ToLower() == relativePath.Replace('\\', '/').ToLower()))
                {
                    return true;
                }
            }

            var hasException = false;

            // Delete files
            foreach (var file in Directory.EnumerateFiles(path).ToList())
            {
                // Files are matched by full path, ignoring case but not slash style.
                if (exceptions != null && exceptions.Any(el => el.ToLower() == file.ToLower()))
                {
                    hasException = true;
                }
                else
                {
                    File.Delete(file);
                }
            }

            // Go recoursively down
            foreach (var subFolder in Directory.EnumerateDirectories(path).ToList())
            {
                // A kept entry anywhere below also keeps this folder, since its true result
                // propagates upward.
                if (DeleteDirectory(basePath, subFolder, exceptions, false))
                {
                    hasException = true;
                }
            }

            // Delete dir
            if (!hasException && !onlyContent)
            {
                Directory.Delete(path, true);
            }

            return hasException;
        }
    }
}
