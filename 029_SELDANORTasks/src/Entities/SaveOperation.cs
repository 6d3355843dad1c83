/*
 * Pairs the kind of save operation with the location to save to.
 */
using SELDANOR.Tasks.Entities.Recurrence;

namespace SELDANOR.Tasks.Entities
{
    public class SaveOperation
    {
        public SaveOperationType SaveOperationType { get; set; }
        public string SaveLocation { get; set; }
    }
}
