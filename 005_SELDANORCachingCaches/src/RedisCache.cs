/*
 * Stores cache entries in Redis as JSON strings and keeps type names in the JSON so values come
 * back as their concrete types. Plain sets can be held in a static buffer and written in one
 * multi-key call once the buffer reaches BatchSize, and at process exit. Reads, existence checks
 * and MGet look in that buffer before the server, so buffered values are visible at once. Sets
 * with an expiry and removals drop any buffered copy, so a later flush cannot overwrite them.
 * Optional static per-key counters record set, get and exists calls.
 */
using Newtonsoft.Json;

using SELDANOR.Caching.Configuration;
using SELDANOR.Caching.Spec;

using SELDANOR.Common;
using SELDANOR.Logger;

using StackExchange.Redis;

using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Text;

namespace SELDANOR.Caching.Caches
{
	/// <summary>
	/// Uses Redis (http://redis.io) as the underlying cache.
	/// </summary>
	public class RedisCache : CacheBase
	{
		private IServer server;
		private IDatabase database;
		private ConnectionMultiplexer redis;
		private static int batchSize;
		public override CacheTypes CacheType
		{
			get { return CacheTypes.Redis; }
		}

		/// <summary>
		/// Connects once per instance, from the connection string if one is given, otherwise from
		/// the IP and port with 10-second timeouts. AllowAdmin is what permits the FlushDatabase
		/// call in RemoveAll. The server handle always uses the first endpoint.
		/// </summary>
		protected override void InitializeInternal() {
			if (redis == null) {
				if (!string.IsNullOrEmpty(CacheConfiguration.Current.RedisCache.ConnectionString)) {
					redis = ConnectionMultiplexer.Connect(CacheConfiguration.Current.RedisCache.ConnectionString);
				}
				else {
					var options = new ConfigurationOptions();
					options.EndPoints.Add(CacheConfiguration.Current.RedisCache.ServerIp, CacheConfiguration.Current.RedisCache.ServerPort);
					options.AllowAdmin = true;
					options.ConnectTimeout = 10000;
					options.KeepAlive = 1;
					options.ResponseTimeout = 10000;
					options.SyncTimeout = 10000;

					redis = ConnectionMultiplexer.Connect(options);
				}
			}
			database = redis.GetDatabase();
			server = redis.GetServer(redis.GetEndPoints()[0]);
			// batchSize is static, so every instance shares it. A negative configured value leaves
			// the previous value in place, and zero turns buffering off.
			var bs = CacheConfiguration.Current.RedisCache.BatchSize;
			if (bs >= 0)
				batchSize = bs;
			// Writes anything still buffered when the process exits, so entries below the batch
			// threshold are not lost.
			AppDomain.CurrentDomain.ProcessExit += (s, e) => FlushBulk();
		}

		protected override void SetInternal(string key, object value) {
			// Counters live in a static dictionary guarded by its own lock, and an entry is
			// created on a key's first access.
			if (hitsCounterEnabled) lock (DictHits) {
				RedisHits rh;
				if (!DictHits.TryGetValue(key, out rh)) {
					rh = new RedisHits();
					DictHits.Add(key, rh);
				}
				rh.SetH++;
			}

			var valueAsJson = JsonConvert.SerializeObject(value, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, PreserveReferencesHandling = PreserveReferencesHandling.Objects, TypeNameHandling = TypeNameHandling.All, TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Full });
			// With batchSize 3, the first two keys stay buffered and the third triggers one flush
			// carrying all three.
			if (batchSize <= 0)
				database.StringSet(key, valueAsJson);
			else
				SetBulk(key, valueAsJson);
		}

		public static int BatchSize
		{
			get { return batchSize; }
			set { batchSize = value; }
		}

		private static readonly Encoding encoding = Encoding.UTF8;
		public static bool hitsCounterEnabled = CacheConfiguration.Current.RedisCache.HitsCounterEnabled;
		public static Dictionary<string, RedisHits> DictHits = new Dictionary<string, RedisHits>();
		private static System.Collections.Concurrent.ConcurrentDictionary<RedisKey, RedisValue> dictBulk = new System.Collections.Concurrent.ConcurrentDictionary<RedisKey, RedisValue>();
		/// <summary>
		/// Per-key call counts. TotH adds only sets and gets, so exists checks are not included.
		/// </summary>
		public class RedisHits
		{
			public long SetH { get; set; }
			public long GetH { get; set; }
			public long ExiH { get; set; }
			public long TotH {
				get { return SetH + GetH; }
			}
			public RedisHits() {
				this.SetH = 0;
				this.GetH = 0;
				this.ExiH = 0;
			}
		}

		private void SetBulk(string key, string value) {
			dictBulk[key] = value;
			// Reaching the threshold flushes the whole buffer, not just the new entry.
			if (dictBulk.Count >= batchSize)
				FlushBulk();
		}

		public void FlushBulk() {
			// A snapshot is written with a single multi-key set. Removing the snapshot's key-value
			// pairs, rather than the keys, keeps any value rewritten during the flush buffered for
			// the next one.
			lock (_lockObject)  //we are not flushing multiple times, if multiple threads try to access we lock it, so only one time it will happen
			{
				if (dictBulk.Count > 0) {
					var items = dictBulk.ToArray();
					database.StringSet(items, flags: CommandFlags.None);
					foreach (var item in items) ((ICollection<KeyValuePair<RedisKey, RedisValue>>)dictBulk).Remove(item);
				}
			}
		}

		protected override void SetInternal(string key, object value, TimeSpan lifespan) {
			var valueAsJson = JsonConvert.SerializeObject(value, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, PreserveReferencesHandling = PreserveReferencesHandling.All, TypeNameHandling = TypeNameHandling.All, TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Full });
			// Expiring writes go straight to the server. The buffered copy is dropped so a later
			// flush can't replace this value with one that has no expiry.
			dictBulk.TryRemove(key, out _);
			database.StringSet(key, valueAsJson, expiry: lifespan);
		}

		protected override void SetInternal(string key, object value, DateTime expiresAt) {
			// The span is computed in UTC. An expiresAt five minutes in the past gives a negative
			// span, so the key is removed instead of stored.
			var span = expiresAt.ToUniversalTime() - DateTime.UtcNow;
			if (span <= TimeSpan.Zero) { RemoveInternal(key); return; }
			SetInternal(key, value, span);
		}

		protected override object GetInternal(string key) {
			if (hitsCounterEnabled) lock (DictHits) {
				RedisHits rh;
				if (!DictHits.TryGetValue(key, out rh)) {
					rh = new RedisHits();
					DictHits.Add(key, rh);
				}
				rh.GetH++;
			}
			RedisValue valueAsJson;
			// The buffer wins over the server, and a key in neither place returns null.
			if (!dictBulk.TryGetValue(key, out valueAsJson))
				valueAsJson = database.StringGet(key);
			if (!valueAsJson.HasValue)
				return null;
			return JsonConvert.DeserializeObject((string)valueAsJson, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, PreserveReferencesHandling = PreserveReferencesHandling.Objects, TypeNameHandling = TypeNameHandling.All, TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Full });
		}

		protected override bool ExistsInternal(string key) {
			if (hitsCounterEnabled) lock (DictHits) {
				RedisHits rh;
				if (!DictHits.TryGetValue(key, out rh)) {
					rh = new RedisHits();
					DictHits.Add(key, rh);
				}
				rh.ExiH++;
			}
			return dictBulk.ContainsKey(key) || database.KeyExists(key);
		}

		protected override void RemoveInternal(string key) {
			// Dropping the buffered copy first means a later flush cannot write the key back after
			// deletion.
			dictBulk.TryRemove(key, out _);
			if (Exists(key))
				database.KeyDelete(key);
		}

		protected override void RemoveBulkInternal(IEnumerable<string> keys) {
			// Null keys are skipped in the buffer, and null or empty keys are left out of the
			// single server delete call.
			foreach (var k in keys) if (k != null) dictBulk.TryRemove(k, out _);
			database.KeyDelete(keys.Where(k => !string.IsNullOrEmpty(k)).Select(k => (RedisKey)k).ToArray());
		}

		public override void RemoveAll() {
			// Clears pending buffered writes along with the current Redis database.
			dictBulk.Clear();
			server.FlushDatabase();
		}

		protected override long GetCacheSizeInternal() {
			long memory = 0;

			// Sums each key's serializedlength as reported by DEBUG OBJECT, one server call per
			// key.
			foreach (var key in server.Keys()) {
				var mem = database.DebugObject(key);
				if (mem.HasValue) {
					//Returns something like this:   Value at:0x152aca0 refcount:1 encoding:embstr serializedlength:4 lru:14778 lru_seconds_idle:5
					int i = int.Parse(System.Text.RegularExpressions.Regex.Match(mem.ToString(), @"serializedlength:\d+").Value.Substring(17));
					memory += i;
				}
			}
			return memory;
		}

		protected override long GetNumberOfKeysInternal() {
			return server.DatabaseSize();
		}
		/// <summary>
		/// A page is pageSize keys starting after pageOffset whole pages. Results with pageSize
		/// above 100 are gathered in scan batches of 100, while smaller pages read every match and
		/// then slice.
		/// </summary>
		public override IEnumerable<string> KeysByPattern(string pattern, int pageSize = int.MaxValue, int pageOffset = 0) {
			var batchSizeForKeysRegardingPageSize = 100;
			var keys_in_s = new List<string>();
			//Modificado para paginación real con matches
			if (pageSize > batchSizeForKeysRegardingPageSize) {
				// With pageSize 200 and pageOffset 2, the first 400 scanned keys are skipped and
				// the next 200 are collected.
				var pageOffsetIni = (long)pageOffset * pageSize;
				var pageOffsetModBatSiz = (((pageOffset * pageSize) - pageOffsetIni) / batchSizeForKeysRegardingPageSize);
				var matched_keys = 0;
				var len_iReturned = batchSizeForKeysRegardingPageSize;
				while (len_iReturned >= batchSizeForKeysRegardingPageSize) {
					len_iReturned = 0;
					foreach (var s in server.Keys(database.Database, pattern: pattern, pageSize: batchSizeForKeysRegardingPageSize, cursor: 0).Select(k => k.ToString())) {
						len_iReturned++;
						if (len_iReturned <= pageOffsetIni) continue;
						// Stops collecting once the page is full, even if the scan would yield
						// more matches.
						if (matched_keys >= pageSize) break;
						keys_in_s.Add(s);
						matched_keys++;
					}
					if (matched_keys >= pageSize) break;
					if (len_iReturned >= batchSizeForKeysRegardingPageSize)
						return keys_in_s;
					pageOffsetIni = 0;
					pageOffsetModBatSiz++;
				}
				return keys_in_s;
			}
			else {
				// pageSize here sets the scan batch size, so every match is read. With pageSize 50
				// and pageOffset 1, Skip(50).Take(50) returns the second page.
				keys_in_s = server.Keys(database.Database, pattern: pattern, pageSize: pageSize, cursor: 0).Select(k => k.ToString()).ToList();
				if (keys_in_s.Count > pageSize || pageOffset > 0)
					return keys_in_s.Skip(pageOffset * pageSize).Take(pageSize);
			}
			return keys_in_s;
		}

		/// <summary>
		/// Writes each dictionary entry as its own hash field, holding that entry's value as
		/// separate JSON. The dynamic value must expose Keys and an indexer.
		/// </summary>
		private void SetDictionaryInHashKey(string key, object value) {
			dynamic val = value;
			var hashFields = new List<HashEntry>();
			foreach (var dynKey in val.Keys) {
				var jsonValue = JsonConvert.SerializeObject(val[dynKey], new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Serialize, PreserveReferencesHandling = PreserveReferencesHandling.Objects, TypeNameHandling = TypeNameHandling.All, TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Full });
				hashFields.Add(new HashEntry(dynKey, jsonValue));
			}

			database.HashSet(key, hashFields.ToArray());
		}

		private Dictionary<string, object> GetDictionaryFromHashKey(string key) {
			// Reverses the per-field layout, deserializing each field on its own. A missing hash
			// yields an empty dictionary.
			var hashEntries = database.HashGetAll(key);
			var dict = new Dictionary<string, object>();

			foreach (var entry in hashEntries) {
				var itemValue = JsonConvert.DeserializeObject(entry.Value, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Serialize, PreserveReferencesHandling = PreserveReferencesHandling.Objects, TypeNameHandling = TypeNameHandling.All, TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Full });
				dict.Add(entry.Name.ToString(), itemValue);
			}

			return dict;
		}

		/// <summary>
		/// Ensures only one FlushBulk on this instance writes a snapshot at a time.
		/// </summary>
		private object _lockObject = new object();

		protected override void HSetInternal(string hash, string key, object value) {
			var hashFields = new List<KeyValuePair<object, object>>();
			object dicst_deserializado = null;
			var type = value.GetType();
			if (type.IsGenericType &&
				(type.GetGenericTypeDefinition() == typeof(Dictionary<,>) || type.GetGenericTypeDefinition() == typeof(System.Collections.Concurrent.ConcurrentDictionary<,>))) {  //dynamic para evitar el error ConcurrentDictionary no contiene definición para Keys
				dynamic val = value;
				foreach (var dynKey in val.Keys) {
					hashFields.Add(new KeyValuePair<object, object>(dynKey, val[dynKey]));
				}
			}
			// The whole value is stored as one JSON string in a single hash field.
			var valueAsJson = JsonConvert.SerializeObject(dicst_deserializado ?? value, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Serialize, PreserveReferencesHandling = PreserveReferencesHandling.Objects, TypeNameHandling = TypeNameHandling.All, TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Full });
			try {
				database.HashSet(hash, key, valueAsJson, When.Always, CommandFlags.None);
			}
			catch (Exception v) {
				Log.Error(v);
			}
		}

		protected override object HGetInternal(string hash, string key) {
			// A missing hash or field returns null.
			var valueAsJson = database.HashGet(hash, key);
			if (!valueAsJson.HasValue)
				return null;
			return JsonConvert.DeserializeObject((string)valueAsJson, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Serialize, PreserveReferencesHandling = PreserveReferencesHandling.Objects, TypeNameHandling = TypeNameHandling.All, TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Full });
		}

		public override IEnumerable<object> MGet(IEnumerable<string> keys) {
			var redisKeys = keys.Select(key => (RedisKey)key).ToArray();

			// Fetches all keys in one round trip, and results keep the order of the input keys. A
			// buffered value replaces the server's value at the same position. Deserialization
			// runs lazily, as the result is enumerated.
			return database.StringGet(redisKeys).Select((val, i) => dictBulk.TryGetValue(redisKeys[i], out var buffered) ? buffered : val).Select(val => val.HasValue ? JsonConvert.DeserializeObject((string)val, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, PreserveReferencesHandling = PreserveReferencesHandling.Objects, TypeNameHandling = TypeNameHandling.All, TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Full }) : null);
		}
	}
}
