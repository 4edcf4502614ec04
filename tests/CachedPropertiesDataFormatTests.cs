/*
 * Hosts the example app in memory and checks that the "Provider" scheme's state format stores
 * authentication properties in the cache and returns a GUID as the state string. Both tests read
 * the format from the named OAuthOptions, protect properties and unprotect the returned key. The
 * second test shortens RemoteAuthenticationTimeout to show that entries expire.
 */
using System;
using System.Threading;
using IxvoLio.Abp.IdentityServer.SecureDataFormats;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OAuth;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Xunit;

namespace IxvoLio.Abp.IdentityServer.Tests
{
    public class CachedPropertiesDataFormatTests
    {
        private static ISecureDataFormat<AuthenticationProperties> StateDataFormat(WebApplicationFactory<Program> factory)
        {
            // Named options are built after all post-configure actions, so this is the format the
            // handler uses.
            return factory.Services.GetRequiredService<IOptionsMonitor<OAuthOptions>>().Get("Provider").StateDataFormat;
        }

        [Fact]
        public void SchemeKeepsStateInCacheUnderFreshGuidKeys()
        {
            using var factory = new WebApplicationFactory<Program>();
            var format = StateDataFormat(factory);
            var properties = new AuthenticationProperties { RedirectUri = "/" };
            properties.Items[".xsrf"] = "correlation";

            var first = format.Protect(properties);
            var second = format.Protect(properties);

            Assert.IsType<CachedPropertiesDataFormat>(format);
            // Identical properties give different keys, so keys are fresh per call rather than
            // derived from content.
            Assert.NotEqual(first, second);
            foreach (var key in new[] { first, second })
            {
                Assert.True(Guid.TryParse(key, out _));
                Assert.Equal("/", format.Unprotect(key).RedirectUri);
                // A purpose argument still finds the entry, and the .xsrf item survives the round
                // trip.
                Assert.Equal("correlation", format.Unprotect(key, "purpose").Items[".xsrf"]);
            }
            // An unknown GUID and a null key both give null rather than throwing.
            Assert.Null(format.Unprotect(Guid.NewGuid().ToString()));
            Assert.Null(format.Unprotect(null));
        }

        [Fact]
        public void StateExpiresAfterRemoteAuthenticationTimeout()
        {
            using var factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder => builder.ConfigureTestServices(services =>
                services.Configure<OAuthOptions>("Provider", options => options.RemoteAuthenticationTimeout = TimeSpan.FromSeconds(1))));
            var format = StateDataFormat(factory);

            var key = format.Protect(new AuthenticationProperties());

            Assert.NotNull(format.Unprotect(key));
            // Sleeping 1.5 seconds passes the 1-second timeout set above.
            Thread.Sleep(1500);
            Assert.Null(format.Unprotect(key));
        }
    }
}
