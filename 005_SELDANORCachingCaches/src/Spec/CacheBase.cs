/*
 * Base of the cache plug-ins: the public cache operations hand on to the store's *Internal members.
 * Initialize must be called once before the other operations.
 */
using System;
using System.Collections.Generic;

namespace SELDANOR.Caching.Spec
{
    public abstract class CacheBase
    {
        public abstract CacheTypes CacheType { get; }

        /// <summary>
        /// Connects to the store described by the configuration.
        /// </summary>
        public void Initialize()
        {
            InitializeInternal();
        }

        public void Set(string key, object value)
        {
            SetInternal(key, value);
        }

        /// <summary>
        /// Stores the value for lifespan; it is gone afterwards.
        /// </summary>
        public void Set(string key, object value, TimeSpan lifespan)
        {
            SetInternal(key, value, lifespan);
        }

        /// <summary>
        /// Stores the value until expiresAt.
        /// </summary>
        public void Set(string key, object value, DateTime expiresAt)
        {
            SetInternal(key, value, expiresAt);
        }

        /// <summary>
        /// The stored value, or null when the key is missing or expired.
        /// </summary>
        public object Get(string key)
        {
            return GetInternal(key);
        }

        public bool Exists(string key)
        {
            return ExistsInternal(key);
        }

        public void Remove(string key)
        {
            RemoveInternal(key);
        }

        public void RemoveBulk(IEnumerable<string> keys)
        {
            RemoveBulkInternal(keys);
        }

        /// <summary>
        /// Empties the whole store.
        /// </summary>
        public abstract void RemoveAll();

        /// <summary>
        /// Bytes the stored values take.
        /// </summary>
        public long GetCacheSize()
        {
            return GetCacheSizeInternal();
        }

        public long GetNumberOfKeys()
        {
            return GetNumberOfKeysInternal();
        }

        /// <summary>
        /// Keys matching a glob pattern ("user:*"), page pageOffset (0-based) of pageSize keys.
        /// </summary>
        public abstract IEnumerable<string> KeysByPattern(string pattern, int pageSize = int.MaxValue, int pageOffset = 0);

        /// <summary>
        /// Stores value under field key of hash.
        /// </summary>
        public void HSet(string hash, string key, object value)
        {
            HSetInternal(hash, key, value);
        }

        public object HGet(string hash, string key)
        {
            return HGetInternal(hash, key);
        }

        /// <summary>
        /// The values of the keys, in their order; null for a missing key.
        /// </summary>
        public abstract IEnumerable<object> MGet(IEnumerable<string> keys);

        protected abstract void InitializeInternal();
        protected abstract void SetInternal(string key, object value);
        protected abstract void SetInternal(string key, object value, TimeSpan lifespan);
        protected abstract void SetInternal(string key, object value, DateTime expiresAt);
        protected abstract object GetInternal(string key);
        protected abstract bool ExistsInternal(string key);
        protected abstract void RemoveInternal(string key);
        protected abstract void RemoveBulkInternal(IEnumerable<string> keys);
        protected abstract long GetCacheSizeInternal();
        protected abstract long GetNumberOfKeysInternal();
        protected abstract void HSetInternal(string hash, string key, object value);
        protected abstract object HGetInternal(string hash, string key);
    }
}
