/*
 * Batches BuildLog entries together with the time they were last sent.
 */
using SELDANOR.ProjectBuilder.Entities;
using System;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.Build
{
    public class RequestLog
    {
        public List<BuildLog> Logs { get; set; }
        public DateTime LastSent { get; set; }

        /// <summary>
        /// Starts Logs as an empty list so callers can add entries at once; LastSent stays
        /// DateTime.MinValue until it is set.
        /// </summary>
        public RequestLog()
        {
            this.Logs = new List<BuildLog>();
        }
    }
}
