/*
 * Registration settings for a client: agent, client and network ids, connection data and log
 * connection data, client settings, a Guid EncryptionKey and a database-verified flag. Nothing is
 * initialized, so the reference fields start null.
 */
using SELDANOR.Data;
using System;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class ClientRegistrationConfig {
        public Guid AgentId { get; set; }
        public Guid ClientId { get; set; }
        public int NetworkId { get; set; }
        public ConnectionData ConnectionData { get; set; }
        public ConnectionData LogConnectionData { get; set; }
        public ClientSettings ClientSettings { get; set; }
        public Guid EncryptionKey { get; set; }
        public bool IsDatabaseVerified { get; set; }
    }
}
