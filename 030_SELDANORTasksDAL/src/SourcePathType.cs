/*
 * Entity holding only a Guid key and a name, with no navigation properties.
 */
using System;

namespace SELDANOR.Tasks.DAL
{
    public class SourcePathType
    {
        public System.Guid Id { get; set; }
        public string Name { get; set; }
    }
}
