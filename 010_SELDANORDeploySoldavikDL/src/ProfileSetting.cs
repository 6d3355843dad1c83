/*
 * Entity for one named setting value in a profile. Values may hold [Name] placeholders that the
 * repositories replace with other settings of the same profile or its masters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace SELDANOR.Deploy.Soldavik.DL
{
    using System;
    
    public partial class ProfileSetting
    {
        public System.Guid Id { get; set; }
        public System.Guid ProfileId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public bool IsClientSpecific { get; set; }
        public string Description { get; set; }
        public bool IsRequired { get; set; }
        public bool IsPublic { get; set; }
        /// <summary>
        /// Nullable int, so a row may leave the type unset.
        /// </summary>
        public Nullable<int> Type { get; set; }
        public string ValidationExpression { get; set; }
        public Nullable<bool> NeedsVerification { get; set; }
    
        public virtual Profile Profile { get; set; }
    }
}
