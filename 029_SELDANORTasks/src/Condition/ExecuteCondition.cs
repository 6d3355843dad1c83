using System.Collections.Generic;

namespace SELDANOR.Tasks.Condition
{
    public enum OperationConditionType
    {
        Any,
        IsNull
    }

    /// <summary>
    /// When an operation is skipped: an earlier operation's result, or conditions on task parameters.
    /// </summary>
    public class ExecuteCondition
    {
        public OperationCondition OperationCondition { get; set; }

        public List<ParameterCondition> ParameterConditions { get; set; }
    }

    public class OperationCondition
    {
        /// <summary>
        /// Name of the earlier operation.
        /// </summary>
        public string Source { get; set; }

        public OperationConditionType ConditionType { get; set; }
    }

    public class ParameterCondition
    {
        public string Name { get; set; }

        public string ConditionOperator { get; set; }

        public string Value { get; set; }
    }
}
