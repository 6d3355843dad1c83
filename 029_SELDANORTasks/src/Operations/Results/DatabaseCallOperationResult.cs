/*
 * Operation result whose typed Result property holds a DataSet.
 */
using System.Data;

namespace SELDANOR.Tasks.Operations.Results
{
    public class DatabaseCallOperationResult : OperationResult<DataSet>
    {
    }
}
