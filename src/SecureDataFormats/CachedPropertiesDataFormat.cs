/*
 * Replaces the OAuth state's usual encrypted payload with a short key. Protect stores the
 * authentication properties in the distributed cache under a new GUID string and returns only that
 * key. Unprotect reads the same entry back by key. Each entry expires after the timeout given to
 * the constructor, and the purpose argument plays no part in storing or reading.
 */
using Microsoft.AspNetCore.Authentication;
using System;
using Volo.Abp.Caching;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Guids;

namespace IxvoLio.Abp.IdentityServer.SecureDataFormats
{
    public class CachedPropertiesDataFormat : ISecureDataFormat<AuthenticationProperties>, ITransientDependency
    {
        private readonly IDistributedCache<StateCacheItem> _cache;
        private readonly IGuidGenerator _guidGenerator;
        private readonly TimeSpan _timeOut;

        public CachedPropertiesDataFormat(IDistributedCache<StateCacheItem> cache, IGuidGenerator guidGenerator, TimeSpan timeOut)
        {
            _cache = cache;
            _guidGenerator = guidGenerator;
            _timeOut = timeOut;
        }

        public string Protect(AuthenticationProperties data)
        {
            return Protect(data, null);
        }

        public string Protect(AuthenticationProperties data, string purpose)
        {
            // Because the key comes from the GUID generator, each Protect call writes its own
            // entry, and the returned text carries none of the property data.
            var key = _guidGenerator.Create().ToString();

            _cache.Set(key, new StateCacheItem
            {
                Key = key,
                Data = data
            }, new Microsoft.Extensions.Caching.Distributed.DistributedCacheEntryOptions
            {
                AbsoluteExpirationRelativeToNow = _timeOut
            });

            return key;
        }

        public AuthenticationProperties Unprotect(string protectedText)
        {
            // Yields null when no entry exists for the key, for example once it has expired.
            // Reading does not remove the entry, so the same key resolves again until it expires.
            return _cache.Get(protectedText)?.Data;
        }

        public AuthenticationProperties Unprotect(string protectedText, string purpose)
        {
            return Unprotect(protectedText);
        }
    }
}
