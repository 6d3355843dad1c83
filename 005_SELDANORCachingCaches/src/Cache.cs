/*
 * The process's default cache: an in-memory store of object references, so a value read back is
 * the very object stored (callers change cached dictionaries in place).
 */
using System.Collections.Concurrent;

namespace SELDANOR.Caching
{
    public class Cache
    {
        static readonly Cache defaultCache = new Cache();

        readonly ConcurrentDictionary<string, object> items = new ConcurrentDictionary<string, object>();

        public static Cache Default
        {
            get { return defaultCache; }
        }

        /// <summary>
        /// The stored object, or null when the key is missing.
        /// </summary>
        public object Get(string key)
        {
            object value;
            return items.TryGetValue(key, out value) ? value : null;
        }

        public void Set(string key, object value)
        {
            items[key] = value;
        }

        /// <summary>
        /// Removes every entry.
        /// </summary>
        public void ClearCache()
        {
            items.Clear();
        }
    }
}
