/*
 * Entity for a domain: its owning user, account and directory endpoint settings, platform URL,
 * initialization and trial flags, and the companies it holds.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Deploy.Soldavik.DL
{
    public class Domain
    {
        /// <summary>
        /// Companies starts as an empty set, so companies can be added to a new domain without a
        /// null check. User is not created here and stays null until it is assigned or loaded.
        /// </summary>
        public Domain()
        {
            this.Companies = new HashSet<Company>();
        }
    
        public System.Guid Id { get; set; }
        public string DomainName { get; set; }
        public System.Guid UserId { get; set; }
        public Nullable<System.DateTime> DateCreated { get; set; }
        public bool IsActive { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string ADName { get; set; }
        public string ADFSEndpoint { get; set; }
        public string ADServiceEndpoint { get; set; }
        public Nullable<System.Guid> DefaultDataConsumerId { get; set; }
        public string RelyingParty { get; set; }
        public string CustomAuthenticationDLL { get; set; }
        public string Origin { get; set; }
        public string ADUsername { get; set; }
        public string ADPassword { get; set; }
        public string PlatformUrl { get; set; }
        public bool IsInitialized { get; set; }
        public bool IsTrial { get; set; }
        public Nullable<System.DateTime> DateInitialized { get; set; }
        public string ReadOnlyUserName { get; set; }
        public string ReadOnlyPassword { get; set; }
        public bool UseLicensingSystem { get; set; }
    
        public virtual ICollection<Company> Companies { get; set; }
        public virtual User User { get; set; }
    }
}
