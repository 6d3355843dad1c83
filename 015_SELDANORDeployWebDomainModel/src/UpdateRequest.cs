/*
 * Request to apply a package, given as a string, to one environment.
 */
using System;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class UpdateRequest {
        public string Package { get; set; }
        public Guid EnvironmentId { get; set; }
    }
}
