/*
 * Asks for an application install. It extends InstallRequest with the application id, an optional
 * version id or version object, an offline package, a local flag, the client, the components to
 * install and the databases to run. The constructors set only ids, and the fullest one also sets
 * connection data, user and environment.
 */
using System;
using System.Collections.Generic;
using SELDANOR.Data;

namespace SELDANOR.Platform.Entities.Deployment.Requests
{
    public class ApplicationInstallRequest : InstallRequest
    {
        public Guid ApplicationId { get; set; }
        public int? ApplicationVersionId { get; set; }
        public ApplicationVersion ApplicationVersion { get; set; }
        public bool SkipComponentVersionCheck { get; set; }
        public DeployPackage OfflineDeployPackage { get; set; }
        public bool InstallLocal { get; set; }
        public Guid ClientId { get; set; }
        public List<Component> ComponentsToInstall { get; set; }
        public List<DatabasesToRun> DatabasesToRun { get; set; }

        public ApplicationInstallRequest() { }

        /// <summary>
        /// When applicationVersionId is omitted, ApplicationVersionId stays null.
        /// </summary>
        public ApplicationInstallRequest(Guid applicationId, int? applicationVersionId = null)
        {
            this.ApplicationId = applicationId;
            this.ApplicationVersionId = applicationVersionId;
        }

        /// <summary>
        /// Sets ConnectionData and UserId from AgentRequest and EnvironmentId from InstallRequest,
        /// while Id still comes from the base constructor.
        /// </summary>
        public ApplicationInstallRequest(ConnectionData connectionData, int userId, Guid environmentId, Guid applicationId, int? applicationVersionId = null)
        {
            this.ApplicationId = applicationId;
            this.ApplicationVersionId = applicationVersionId;
            this.ConnectionData = connectionData;
            this.UserId = userId;
            this.EnvironmentId = environmentId;
        }
    }
}
