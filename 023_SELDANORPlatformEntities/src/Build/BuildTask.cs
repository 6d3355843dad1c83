/*
 * Abstract Task that adds a BuildStates State for build work.
 */
using SELDANOR.Platform.Entities.Tasks;

namespace SELDANOR.Platform.Entities.Build
{
    public abstract class BuildTask : Task
    {
        public BuildStates State { get; set; }
    }
}
