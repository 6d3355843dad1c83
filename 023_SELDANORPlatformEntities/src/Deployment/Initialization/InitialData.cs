/*
 * Bundles the default applications with the master stage from the Build namespace.
 */
using SELDANOR.Platform.Entities.Build;
using System.Collections.Generic;

namespace SELDANOR.Platform.Entities.Deployment.Initialization
{
    public class InitialData
    {
        public List<DefaultApplication> DefaultApplications { get; set; }
        public Stage MasterStage { get; set; }
    }
}
