/*
 * Holds agent settings: network key-value pairs, the agent id, and a metrics interval and service
 * action timeout that are zero unless set.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.Deployment
{
    public class Settings
    {
        public Dictionary<string, string> NetworkSettings { get; set; }
        public Guid AgentId { get; set; }
        public TimeSpan MetricsInterval { get; set; }
        public TimeSpan ServiceActionTimeout { get; set; }
    }

}
