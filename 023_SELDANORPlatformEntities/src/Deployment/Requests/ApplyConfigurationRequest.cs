/*
 * Asks an agent to apply configuration for one application in one environment.
 */
using SELDANOR.Data;
using System;

namespace SELDANOR.Platform.Entities.Deployment.Requests
{
    public class ApplyConfigurationRequest : AgentRequest
    {
        public Guid ApplicationId { get; set; }
        public Guid EnvironmentId { get; set; }

        public ApplyConfigurationRequest()
        {

        }

        /// <summary>
        /// Fills ConnectionData, inherited from AgentRequest, along with the two ids, while the
        /// base constructor still sets Id.
        /// </summary>
        public ApplyConfigurationRequest(ConnectionData connectionData, Guid environmentId, Guid applicationId)
        {
            this.ApplicationId = applicationId;
            this.EnvironmentId = environmentId;
            this.ConnectionData = connectionData;
        }
    }
}
