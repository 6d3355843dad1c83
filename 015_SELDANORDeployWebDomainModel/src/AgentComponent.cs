/*
 * Plain record tying an agent to a component within an environment by their Guid identifiers.
 */
using System;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class AgentComponent {
        public Guid AgentId { get; set; }
        public Guid ComponentId { get; set; }
        public Guid EnvironmentId { get; set; }
    }
}
