/*
 * Deployable component with a type, deploy name and relative path, an active flag, a version and a
 * list of servers. Status is held as a plain int.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class Component {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public ComponentTypes Type { get; set; }
        public string DeployName { get; set; }
        public string DeployRelativePath { get; set; }
        public bool IsActive { get; set; }
        public string Version { get; set; }
        public List<Server> Servers { get; set; }
        public int Status { get; set; }
    }
}
