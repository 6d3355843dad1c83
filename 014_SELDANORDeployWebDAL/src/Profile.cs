/*
 * Entity for a settings profile arranged as a tree: MasterProfileId points at a parent, exposed as
 * Profile1, and Profiles1 holds the children. A profile with no master is the one GetBaseProfileId
 * returns.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Deploy.Web.DAL
{
    public class Profile
    {
        public Profile()
        {
            // Both collections start empty so children and settings can be added to a new profile
            // directly.
            this.Profiles1 = new HashSet<Profile>();
            this.ProfileSettings = new HashSet<ProfileSetting>();
        }
    
        public System.Guid Id { get; set; }
        public string Name { get; set; }
        public bool IsDefault { get; set; }
        public Nullable<System.Guid> MasterProfileId { get; set; }
    
        public virtual ICollection<Profile> Profiles1 { get; set; }
        public virtual Profile Profile1 { get; set; }
        public virtual ICollection<ProfileSetting> ProfileSettings { get; set; }
    }
}
