/*
 * Admin and log database connection data for one environment, plus its IsBaseConnection flag.
 */
using SELDANOR.Data;
using System;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class SQLConnections {
        public Guid EnvironmentId { get; set; }
        public bool IsBaseConnection { get; set; }
        public ConnectionData AdminConnection { get; set; }
        public ConnectionData LogConnection { get; set; }
    }
}
