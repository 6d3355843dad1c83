/*
 * A named list of BaseOperation items that adds no members.
 */
using System.Collections.Generic;

namespace SELDANOR.Tasks.Operations
{
    public class OperationCollection : List<BaseOperation>
    {

    }
}
