/*
 * Gives each test a unique folder under the system temp path, created when constructed. Write
 * creates the parent folders, writes a text file at a relative path and returns its full path.
 * Dispose deletes the whole tree if it still exists.
 */
using System;
using System.IO;

namespace SELDANOR.Common.Tests
{
    /// <summary>A fresh folder under the temp path, removed on Dispose.</summary>
    public sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "seldanor-common-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        /// <summary>
        /// The relative path may include subfolders such as "src/sub/b.txt"; a file that already
        /// exists is overwritten.
        /// </summary>
        public string Write(string relative, string text = "x")
        {
            var full = System.IO.Path.Combine(Path, relative);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(full));
            File.WriteAllText(full, text);
            return full;
        }

        public void Dispose()
        {
            if (Directory.Exists(Path)) Directory.Delete(Path, true);
        }
    }
}
