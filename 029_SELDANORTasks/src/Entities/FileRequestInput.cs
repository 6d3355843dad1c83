/*
 * Carries one input file to import, given by path and by stream, with a header flag, display name
 * and name pattern.
 */
using System.IO;

namespace SELDANOR.Tasks.Entities
{
    public class FileRequestInput
    {
        public string FilePath { get; set; }
        public bool HasHeader { get; set; }
        public string DisplayName { get; set; }
        public Stream FileStream { get; set; }
        public string FileNamePattern { get; set; }
    }
}
