/*
 * The caching settings, read from the "cacheConfiguration" section of the application's config:
 *   <section name="cacheConfiguration" type="SELDANOR.Caching.Configuration.CacheConfiguration, SELDANOR.Caching.Caches" />
 *   <cacheConfiguration>
 *     <redisCache serverIp="127.0.0.1" serverPort="6379" connectionString="" batchSize="0" hitsCounterEnabled="false" />
 *   </cacheConfiguration>
 * Without the section the defaults below apply.
 */
using System.Configuration;

namespace SELDANOR.Caching.Configuration
{
    public class CacheConfiguration : ConfigurationSection
    {
        static CacheConfiguration current;

        public static CacheConfiguration Current
        {
            get { return current ?? (current = (CacheConfiguration)ConfigurationManager.GetSection("cacheConfiguration") ?? new CacheConfiguration()); }
        }

        [ConfigurationProperty("redisCache")]
        public RedisCacheElement RedisCache
        {
            get { return (RedisCacheElement)this["redisCache"]; }
        }
    }

    public class RedisCacheElement : ConfigurationElement
    {
        /// <summary>
        /// A StackExchange.Redis configuration string ("127.0.0.1:6379,allowAdmin=true"); when set it
        /// is used instead of ServerIp/ServerPort.
        /// </summary>
        [ConfigurationProperty("connectionString", DefaultValue = "")]
        public string ConnectionString
        {
            get { return (string)this["connectionString"]; }
        }

        [ConfigurationProperty("serverIp", DefaultValue = "127.0.0.1")]
        public string ServerIp
        {
            get { return (string)this["serverIp"]; }
        }

        [ConfigurationProperty("serverPort", DefaultValue = 6379)]
        public int ServerPort
        {
            get { return (int)this["serverPort"]; }
        }

        /// <summary>
        /// Writes without a lifespan are buffered and sent this many at a time; 0 sends each at once.
        /// </summary>
        [ConfigurationProperty("batchSize", DefaultValue = 0)]
        public int BatchSize
        {
            get { return (int)this["batchSize"]; }
        }

        [ConfigurationProperty("hitsCounterEnabled", DefaultValue = false)]
        public bool HitsCounterEnabled
        {
            get { return (bool)this["hitsCounterEnabled"]; }
        }
    }
}
