/*
 * Result type returned by HttpCallOperation; Result holds the response text.
 */
namespace SELDANOR.Tasks.Operations.Results
{
    public class HttpCallOperationResult : OperationResult<string>
    {
    }
}
