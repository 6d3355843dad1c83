/*
 * Operation result whose Result holds a string; it adds nothing else.
 */
namespace SELDANOR.Tasks.Operations.Results
{
    public class UploadToFTPOperationResult : OperationResult<string>
    {
    }
}
