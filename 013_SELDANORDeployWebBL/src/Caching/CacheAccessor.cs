/*
 * Keeps two per-environment lookups, connection details and client settings, as dictionaries keyed
 * by environment Guid in the shared default cache, behind a single lazily created accessor. Each
 * property read and write goes straight through to the cache under a fixed key.
 */
using System;
using System.Collections.Generic;

using SELDANOR.Data;
namespace SELDANOR.Deploy.Web.BL.Caching
{
    public class CacheAccessor
    {

        #region Staticdata
        static CacheAccessor instance = null;
        static readonly object instanceLock = new object();
        /// <summary>
        /// The first read of Instance creates the accessor, and later reads return that same
        /// object.
        /// </summary>
        public static CacheAccessor Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                        instance = new CacheAccessor();
                    return instance;
                }
            }
        }
        /// <summary>
        /// Runs once, when Instance is first read, and stores an empty dictionary under each key.
        /// </summary>
        CacheAccessor()
        {
           
             EnvironmentsConnections = new Dictionary<Guid, ConnectionData>();
             ClientSettings = new Dictionary<Guid, DomainModel.ClientSettings>();
        }
        #endregion Static data

        #region class Keys

        class Keys
        {
            public readonly static string ConnectionData = "Environment_ConnectionData";

            public readonly static string ClientSettings = "Environment_UserSettings";
            
            public const string Prefix = "Environment_";
        }
        #endregion    class Keys

        #region Cache data properties
        public Dictionary<Guid,ConnectionData> EnvironmentsConnections
        {
            get
            {

                return Get<Dictionary<Guid, ConnectionData>>(Keys.ConnectionData) ?? (EnvironmentsConnections = new Dictionary<Guid, ConnectionData>());
            }
            set
            {
                Set(Keys.ConnectionData, value);
            }
        }

         public  Dictionary<Guid, DomainModel.ClientSettings> ClientSettings
        {
            get
            {
                return Get<Dictionary<Guid, DomainModel.ClientSettings>>(Keys.ClientSettings) ?? (ClientSettings = new Dictionary<Guid, DomainModel.ClientSettings>());
            }
            set
            {
                 Set(Keys.ClientSettings, value);
            }
        }
       
        #endregion

        #region private methods
        /// <summary>
        /// A missing key yields default(T), which is null for these dictionaries. A value of
        /// another type stored under the key makes the cast throw.
        /// </summary>
        private T Get<T>(string key)
        {
            object o = SELDANOR.Caching.Cache.Default.Get(key);
            if (o == null)
                return default(T);
            return (T)o;
        }
        private void Set(string key, object data)
        {
            SELDANOR.Caching.Cache.Default.Set(key,data);
        }
    
        #endregion 
        #region public methds
        /// <summary>
        /// This empties the whole default cache, not just these two keys. EnvironmentsConnections and
        /// ClientSettings then store and return new empty dictionaries on their next read.
        /// </summary>
        public void ClearCache()
        {
            SELDANOR.Caching.Cache.Default.ClearCache();
        }
        #endregion
    }
}
