/*
 * Entity for a settings profile that can sit under a master profile, forming a chain the
 * repositories walk when they resolve setting values.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    
    public partial class Profile
    {
        public Profile()
        {
            this.Profiles1 = new HashSet<Profile>();
            this.ProfileSettings = new HashSet<ProfileSetting>();
        }
    
        public System.Guid Id { get; set; }
        public string Name { get; set; }
        public bool IsDefault { get; set; }
        /// <summary>
        /// Null marks a profile with no master; ProfileSettingsRepository takes the first such
        /// profile as its base.
        /// </summary>
        public Nullable<System.Guid> MasterProfileId { get; set; }
    
        public virtual ICollection<Profile> Profiles1 { get; set; }
        public virtual Profile MasterProfile { get; set; }
        public virtual ICollection<ProfileSetting> ProfileSettings { get; set; }
    }
}
