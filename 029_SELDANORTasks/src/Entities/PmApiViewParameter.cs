/*
 * Named parameter with a Guid key, an untyped value and a textual data type.
 */
using System;

namespace SELDANOR.Tasks.Entities
{
    public class PmApiViewParameter
    {
        public string Name { get; set; }
        public Guid Key { get; set; }
        public object Value { get; set; }

        public string DataType { get; set; }
    }
}
