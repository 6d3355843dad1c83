/*
 * Immutable record of one remote listing entry, filled by both clients' Listfiles methods.
 */
using System;

namespace SELDANOR.FTP
{
    public class FTPFile
    {
        public string Name { get; }
        public string FullName { get; }
        public bool IsFile { get; }
        public DateTime LastWriteTime { get; }



        /// <summary>
        /// Recomputed from FullName on each read, with its leading dot: "in/a.CSV" gives ".CSV",
        /// and a name without a dot gives "".
        /// </summary>
        public string Extension { get => System.IO.Path.GetExtension(this.FullName); }

        public FTPFile(string name, string fullName, bool isFile, DateTime lastWriteTime)
        {
            Name = name;
            FullName = fullName;
            IsFile = isFile;
            LastWriteTime = lastWriteTime;
        }
    }
}
