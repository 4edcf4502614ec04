/*
 * Runs after the other configuration of any OAuthOptions-derived scheme and replaces its
 * StateDataFormat with the cache-backed format, so the state round-trips through the distributed
 * cache rather than the redirect itself.
 */
using System;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OAuth;
using Microsoft.Extensions.Options;
using Volo.Abp.Caching;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Guids;

namespace IxvoLio.Abp.IdentityServer.SecureDataFormats
{
    public class PostConfigureOAuthOptions<T> : IPostConfigureOptions<T>, ITransientDependency where T : OAuthOptions
    {
        private readonly IDistributedCache<StateCacheItem> _cache;
        private readonly IGuidGenerator _guidGenerator;

        public PostConfigureOAuthOptions(IDistributedCache<StateCacheItem> cache, IGuidGenerator guidGenerator)
        {
            _cache = cache;
            _guidGenerator = guidGenerator;
        }

        public void PostConfigure(string name, T options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }
            // A cached state entry lives exactly as long as RemoteAuthenticationTimeout, so it
            // expires together with the remote sign-in window; a call with null options throws
            // before this line.
            options.StateDataFormat = new CachedPropertiesDataFormat(_cache, _guidGenerator, options.RemoteAuthenticationTimeout);
        }
    }
}
