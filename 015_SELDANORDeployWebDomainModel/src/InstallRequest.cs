/*
 * Base install request that carries the user, target environment and connection data;
 * ApplicationInstallRequest extends it.
 */
using SELDANOR.Data;
using System;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class InstallRequest {
        /// <summary>
        /// Nullable and set by neither constructor, so it stays null until assigned.
        /// </summary>
        public Guid? InstallationId { get; set; }
        public int UserId { get; set; }
        public Guid EnvironmentId { get; set; }
        public ConnectionData ConnectionData { get; set; }

        public InstallRequest() { }

        public InstallRequest(int userId, Guid environmentId, ConnectionData connectionData) {
            this.UserId = userId;
            this.EnvironmentId = environmentId;
            this.ConnectionData = connectionData;
        }
    }
}
