/*
 * Installation data for one client and application: the application name, version details and a
 * public key as raw bytes.
 */
using System;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class InstallationFile {
        public Guid ClientId { get; set; }
        public Guid ApplicationId { get; set; }
        public string ApplicationName { get; set; }
        public ApplicationVersion ApplicationVersion { get; set; }
        public byte[] PublicKey { get; set; }

        public InstallationFile() { }

        /// <summary>
        /// Sets only the two ids, so ApplicationVersion and PublicKey stay null.
        /// </summary>
        public InstallationFile(Guid clientId, Guid applicationId) {
            this.ClientId = clientId;
            this.ApplicationId = applicationId;
        }
    }
}
