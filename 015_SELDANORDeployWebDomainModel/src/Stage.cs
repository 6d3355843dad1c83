/*
 * Deployment stage with a name, an int Order and a branch.
 */
using System;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class Stage {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public int Order { get; set; }
        public string Branch { get; set; }
    }
}
