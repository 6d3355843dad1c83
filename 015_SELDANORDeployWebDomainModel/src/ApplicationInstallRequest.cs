/*
 * Install request that names one application and, optionally, one version. The user, environment
 * and connection data are held by the InstallRequest base.
 */
using SELDANOR.Data;
using System;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class ApplicationInstallRequest : InstallRequest {
        public Guid ApplicationId { get; set; }

        public int? ApplicationVersionId { get; set; }

        public ApplicationInstallRequest() { }

        /// <summary>
        /// The argument order differs from the base constructor: connectionData comes first here
        /// but last in base(userId, environmentId, connectionData). A null applicationVersionId
        /// leaves the version unset.
        /// </summary>
        public ApplicationInstallRequest(ConnectionData connectionData, int userId, Guid environmentId, Guid applicationId, int? applicationVersionId = null)
                    : base(userId, environmentId, connectionData) {
            ApplicationId = applicationId;
            ApplicationVersionId = applicationVersionId;
        }
    }
}
