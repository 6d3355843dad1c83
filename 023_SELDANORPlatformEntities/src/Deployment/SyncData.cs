/*
 * Carries a client's sync data: network id, deploy port, SSL flag and its environments.
 */
using System.Collections.Generic;
using System;
namespace SELDANOR.Platform.Entities.Deployment
{
    public class SyncData
    {
        public Guid ClientId { get; set; }
        public int NetworkId { get; set; }
        public int DeployPort { get; set; }
        public bool IsSSL { get; set; }
        public List<ClientEnvironment> Environments { get; set; }
    }
}
