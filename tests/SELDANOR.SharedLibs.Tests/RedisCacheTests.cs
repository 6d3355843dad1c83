/*
 * Integration tests for RedisCache against a live Redis server. Each instance initializes the
 * cache and puts every key under a per-test GUID prefix. On disposal it restores the configured
 * BatchSize and deletes all keys matching that prefix. The cases cover plain get, set and remove,
 * expiry by lifespan and by past date, buffered writes when BatchSize is raised, paged key scans
 * and hash fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELDANOR.Caching.Caches;
using SELDANOR.Caching.Configuration;
using StackExchange.Redis;
using Xunit;

namespace SELDANOR.SharedLibs.Tests
{
    // Needs redis-server on 127.0.0.1:6379 (App.config section cacheConfiguration).
    public class RedisCacheTests : IDisposable
    {
        readonly RedisCache cache = new RedisCache();
        readonly string prefix = "seldanor-test:" + Guid.NewGuid().ToString("N") + ":";

        public RedisCacheTests()
        {
            cache.Initialize();
        }

        public void Dispose()
        {
            // BatchSize is static, so a test that changes it would leak into later tests without
            // this reset.
            RedisCache.BatchSize = CacheConfiguration.Current.RedisCache.BatchSize;
            cache.RemoveBulk(cache.KeysByPattern(prefix + "*"));
        }

        [Fact]
        public void Set_get_exists_remove()
        {
            var key = prefix + "profile";
            cache.Set(key, new Dictionary<Guid, string> { { Guid.Empty, "Base" } });

            Assert.True(cache.Exists(key));
            var read = Assert.IsType<Dictionary<Guid, string>>(cache.Get(key));
            Assert.Equal("Base", read[Guid.Empty]);

            cache.Remove(key);
            Assert.False(cache.Exists(key));
            Assert.Null(cache.Get(key));
        }

        [Fact]
        public void Values_with_a_lifespan_expire_in_redis()
        {
            var key = prefix + "ttl";
            cache.Set(key, new List<int> { 1, 2 }, TimeSpan.FromMinutes(5));

            Assert.Equal(new List<int> { 1, 2 }, cache.Get(key));
            // A separate connection reads the TTL straight from Redis to confirm the lifespan was
            // sent to the server.
            using (var redis = ConnectionMultiplexer.Connect("127.0.0.1:" + CacheConfiguration.Current.RedisCache.ServerPort))
            {
                var ttl = redis.GetDatabase().KeyTimeToLive(key);
                Assert.True(ttl > TimeSpan.Zero && ttl <= TimeSpan.FromMinutes(5));
            }
        }

        [Fact]
        public void An_expiry_time_already_past_leaves_no_value()
        {
            var key = prefix + "past";
            cache.Set(key, "old");

            // Overwriting with an expiry in the past must remove the earlier value rather than
            // keep it.
            cache.Set(key, "new", DateTime.UtcNow.AddMinutes(-1));

            Assert.False(cache.Exists(key));
        }

        [Fact]
        public void A_buffered_write_neither_shadows_a_later_write_nor_survives_remove()
        {
            // A batch size above one makes plain Set calls buffer. MGet must still see the
            // buffered value, a timed Set must win over it, and Remove must drop a value still in
            // the buffer.
            RedisCache.BatchSize = 100;
            var key = prefix + "bulk";
            cache.Set(key, "buffered");
            Assert.Equal(new object[] { "buffered" }, cache.MGet(new[] { key }));

            cache.Set(key, "fresh", TimeSpan.FromMinutes(1));
            Assert.Equal("fresh", cache.Get(key));

            cache.Set(key, "buffered again");
            cache.Remove(key);
            Assert.Null(cache.Get(key));
        }

        [Fact]
        public void Pages_of_keys_by_pattern_cover_every_key_once()
        {
            for (var i = 0; i < 5; i++)
                cache.Set(prefix + "page:" + i, i);

            var pages = new[] { 0, 1, 2, 3 }.Select(page => cache.KeysByPattern(prefix + "page:*", 2, page).ToList()).ToList();

            // Five keys in pages of two give 2, 2, 1 and an empty fourth page; the distinct count
            // proves no key repeats across pages.
            Assert.Equal(new[] { 2, 2, 1, 0 }, pages.Select(page => page.Count));
            Assert.Equal(5, pages.SelectMany(page => page).Distinct().Count());
        }

        [Fact]
        public void A_dictionary_stored_in_a_hash_field_comes_back_as_a_dictionary()
        {
            var hash = prefix + "hash";
            cache.HSet(hash, "field", new Dictionary<string, int> { { "a", 1 } });

            var read = Assert.IsType<Dictionary<string, int>>(cache.HGet(hash, "field"));
            Assert.Equal(1, read["a"]);
        }
    }
}
