using System;
using System.Collections.Generic;

namespace SELDANOR.SAAS.Configuration.Entities
    {
    /// <summary>
    /// A configuration profile as the SAAS configuration service returns it from "Profiles":
    /// the profile row and its settings folded into Name → Value.
    /// </summary>
    public class Profile
        {
        public Guid Id { get; set; }
        public bool IsDefault { get; set; }
        public Dictionary<string, string> Settings { get; set; }
        }
    }
