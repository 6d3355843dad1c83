/*
 * Company row with registration, address, code, platform URL and cloud flag, plus two-factor
 * authentication settings. Its CompanyApplications collection links it to applications. UserId and
 * DomainId are required Guids with no navigation property here.
 */
namespace SELDANOR.Deploy.Web.DAL
{
    using System;
    using System.Collections.Generic;
    
    public class Company
    {
        public Company()
        {
            this.CompanyApplications = new HashSet<CompanyApplication>();
        }
    
        public System.Guid Id { get; set; }
        public string Name { get; set; }
        public System.Guid UserId { get; set; }
        public System.DateTime DateCreated { get; set; }
        public string CIF { get; set; }
        public string RC { get; set; }
        public string Address { get; set; }
        public bool IsDeleted { get; set; }
        public Nullable<System.Guid> PictureId { get; set; }
        public System.Guid DomainId { get; set; }
        public string Code { get; set; }
        public bool IsStandard { get; set; }
        /// <summary>
        /// The boolean flag stands beside a nullable type and a nullable required count, so those
        /// two may be unset even when the flag is true.
        /// </summary>
        public bool HasTwoFactorAuthentication { get; set; }
        public Nullable<System.Guid> TwoFactorAuthenticationType { get; set; }
        public Nullable<int> TwoFactorAuthenticationRequiredNumber { get; set; }
        public bool AutomaticUpdate { get; set; }
        public string PlatformUrl { get; set; }
        public bool IsInCloud { get; set; }
    
        public virtual ICollection<CompanyApplication> CompanyApplications { get; set; }
    }
}
