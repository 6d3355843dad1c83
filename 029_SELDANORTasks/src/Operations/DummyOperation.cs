/*
 * Does no work: Execute sets Result to a new empty BaseOperationResult and returns a second new
 * one, and ReadConfiguration ignores the configuration it is given.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using SELDANOR.Tasks.Operations.Results;

namespace SELDANOR.Tasks.Operations
{
    public class DummyOperation : Operation
    {
        public DummyOperation(XmlNode configuration, Task task)
            : base(configuration, task)
        {
        }

        public override BaseOperationResult Execute(Dictionary<string, Stream> fileStreams = null)
        {
            Result = new BaseOperationResult();
            return new BaseOperationResult();
        }

        public override void ReadConfiguration()
        {
        }
    }
}
