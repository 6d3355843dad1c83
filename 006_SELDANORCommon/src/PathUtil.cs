/*
 * Resolves a file path relative to the program's own folder (where the executing assembly lies),
 * so task definitions can name "Templates\x.txt" whatever the current directory is.
 */
using System.IO;
using System.Reflection;

namespace SELDANOR.Common
{
    public static class PathUtil
    {
        public static string GetWorkingPathOfFile(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || Path.IsPathRooted(path))
            {
                return path;
            }
            string folder = Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location);
            return Path.Combine(folder, path);
        }
    }
}
