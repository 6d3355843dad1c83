using SELDANOR.Tasks.Operations;

namespace SELDANOR.Tasks
{
    /// <summary>
    /// Holds the operations that carry a recurrence; Task.Run parks them here instead of running them.
    /// </summary>
    public sealed class RecurrenceEngine
    {
        private static readonly RecurrenceEngine instance = new RecurrenceEngine();

        private RecurrenceEngine()
        {
        }

        public static RecurrenceEngine Instance
        {
            get { return instance; }
        }

        public OperationCollection RecurrentOperations { get; set; }
    }
}
