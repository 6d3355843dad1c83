/*
 * Adds a typed Result property to BaseOperationResult; T must be a reference type.
 */
namespace SELDANOR.Tasks.Operations.Results
{
    public class OperationResult<T> : BaseOperationResult where T : class
    {
        public T Result { get; set; }
    }
}
