using System;

namespace SELDANOR.Platform.Entities.SSS
{
    public class Database
    {
        public string Name { get; set; }
        public string InstanceName { get; set; }
        public Guid InstanceId { get; set; }
        public int SqlInstanceId { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsPM { get; set; }
        public bool IsTM { get; set; }
        public bool HasFileTable { get; set; }
    }
}
