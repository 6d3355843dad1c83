/*
 * Holds the SAAS configuration profiles fetched by ConfigurationAccessorManager, keyed by profile id,
 * in the shared default cache under a fixed key.
 */
using System;
using System.Collections.Generic;
using SELDANOR.SAAS.Configuration.Entities;

namespace SELDANOR.SAAS.Common
{
    public static class CacheAccessor
    {
        private const string ProfilesKey = "SAAS_Configuration_Profiles";

        public static Dictionary<Guid, Profile> Profiles
        {
            get { return SELDANOR.Caching.Cache.Default.Get(ProfilesKey) as Dictionary<Guid, Profile>; }
            set { SELDANOR.Caching.Cache.Default.Set(ProfilesKey, value); }
        }
    }
}
