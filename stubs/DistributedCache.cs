// Stand-in for Volo.Abp.Caching, which is not served here: items are kept as JSON in the
// application's IDistributedCache.
using System.Text.Json;
using Microsoft.Extensions.Caching.Distributed;

namespace Volo.Abp.Caching
{
    public interface IDistributedCache<TCacheItem>
    {
        TCacheItem Get(string key);

        void Set(string key, TCacheItem value, DistributedCacheEntryOptions options);
    }

    public class DistributedCache<TCacheItem> : IDistributedCache<TCacheItem>
    {
        private readonly IDistributedCache _cache;

        public DistributedCache(IDistributedCache cache)
        {
            _cache = cache;
        }

        public TCacheItem Get(string key)
        {
            // Keys here are only the type name plus the key; ABP's cache builds them with its key
            // normalizer instead.
            var bytes = _cache.Get(typeof(TCacheItem).Name + ":" + key);

            return bytes == null ? default : JsonSerializer.Deserialize<TCacheItem>(bytes);
        }

        public void Set(string key, TCacheItem value, DistributedCacheEntryOptions options)
        {
            _cache.Set(typeof(TCacheItem).Name + ":" + key, JsonSerializer.SerializeToUtf8Bytes(value), options);
        }
    }
}
