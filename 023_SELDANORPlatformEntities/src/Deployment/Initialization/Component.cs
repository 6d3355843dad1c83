/*
 * Gives the reduced component shape used in initialization data: id, name, type, and deploy name
 * and path.
 */
using System;

namespace SELDANOR.Platform.Entities.Deployment.Initialization
{
    public class Component
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public ComponentTypes Type { get; set; }
        public string DeployName { get; set; }
        public string DeployRelativePath { get; set; }
    }
}
