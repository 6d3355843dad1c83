using System;

namespace SELDANOR.Platform.Entities.Infrastructure
{
    public class Agent
    {
        public string IP { get; set; }
        public Guid IdentificationCode { get; set; }
    }
}
