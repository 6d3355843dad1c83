/*
 * Groups action logs and per-key lists of component logs with the time they were last sent;
 * neither collection is created here.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.CopyAction
{

    public class CopyActionLogBulk
    {
        public List<ActionLog> ActionLogs { get; set; }
        public Dictionary<int, List<ActionComponentLog>> ActionComponentLogs { get; set; }
        public DateTime LastSent { get; set; }
    }
}
