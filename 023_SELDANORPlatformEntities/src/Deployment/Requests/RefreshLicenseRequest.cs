/*
 * Asks an agent to refresh a license from raw content for one application in one environment,
 * optionally scoped to listed components.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.Deployment.Requests
{
    public class RefreshLicenseComponentScope
    {
        public Guid ComponentId { get; set; }
    }
    public class RefreshLicenseRequest : AgentRequest
    {
        public byte[] Content { get; set; }
        public Guid ApplicationId { get; set; }
        public Guid EnvironmentId { get; set; }
        string projectId;
        /// <summary>
        /// Built on first read as EnvironmentId then ApplicationId, each formatted as 32 hex digits
        /// without hyphens, which gives 64 characters. The result is cached, so later changes to
        /// either id do not change it.
        /// </summary>
        public string ProjectId
        {
            get
            {
                if (projectId == null)
                {
                    projectId = EnvironmentId.ToString("N") + ApplicationId.ToString("N");
                }
                return projectId;
            }
        }
        public List<RefreshLicenseComponentScope> Components { get; set; }
    }
}
