using System.Xml;

namespace SELDANOR.Tasks.Operations
{
    /// <summary>
    /// Base of the operations a task definition names by Type.
    /// </summary>
    public abstract class Operation : BaseOperation
    {
        protected Operation(XmlNode configuration, Task task) : base(configuration, task)
        {
        }
    }
}
