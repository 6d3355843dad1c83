using System.Collections.Generic;

namespace SELDANOR.Tasks.DeleteFiles
{
    /// <summary>
    /// Folders to clean and how old a file must be to be deleted.
    /// </summary>
    public class DeleteFiles
    {
        public Targets Targets { get; set; }

        public Settings Settings { get; set; }
    }

    public class Targets
    {
        public List<string> TargetPaths { get; set; }
    }

    public class Settings
    {
        public int OlderThanHours { get; set; }
    }
}
