/*
 * Profile with a name, default flag, parent name and optional master profile id, holding nested
 * Profiles of the same type.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Deploy.Web.DomainModel {
    public class Profile {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool IsDefault { get; set; }
        public string Parent { get; set; }
        public Guid? MasterProfileId { get; set; }
        public List<Profile> Profiles { get; set; }
    }
}
