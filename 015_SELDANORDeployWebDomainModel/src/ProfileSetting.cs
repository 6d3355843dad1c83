/*
 * One named setting value in a profile for an environment, with a description and flags for
 * client-specific, required and public use.
 */
using System;


namespace SELDANOR.Deploy.Web.DomainModel {
    public class ProfileSetting {
        public Guid Id { get; set; }
        public Guid ProfileId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public bool IsClientSpecific { get; set; }
        public bool IsRequired { get; set; }
        public bool IsPublic { get; set; }
        public Guid EnvironmentId { get; set; }
    }
}
