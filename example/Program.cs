/*
 * Runs one web app that signs users in through an OAuth scheme named "Provider", whose authorize
 * and token endpoints are served by the same app. The cache, GUID generator and post-configure
 * registrations back the scheme's state handling. /login challenges the scheme and / reports
 * whether the cookie sign-in took hold.
 */
using IxvoLio.Abp.IdentityServer.SecureDataFormats;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication.OAuth;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Stubs;
using Volo.Abp.Caching;
using Volo.Abp.Guids;

var builder = WebApplication.CreateBuilder(args);
var address = builder.Configuration["urls"]?.Split(';')[0] ?? "http://localhost:5000";

builder.Services.AddDistributedMemoryCache();
// An open generic registration, so every IDistributedCache<T> resolves to DistributedCache<T> over
// the memory cache above.
builder.Services.AddSingleton(typeof(IDistributedCache<>), typeof(DistributedCache<>));
builder.Services.AddSingleton<IGuidGenerator, GuidGenerator>();
// Post-configure actions run after AddOAuth's configure delegate, once for each named
// OAuthOptions.
builder.Services.AddTransient<IPostConfigureOptions<OAuthOptions>, PostConfigureOAuthOptions<OAuthOptions>>();
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
    .AddCookie()
    .AddOAuth("Provider", options =>
    {
        options.ClientId = "example";
        options.ClientSecret = "secret";
        options.AuthorizationEndpoint = address + "/authorize";
        options.TokenEndpoint = address + "/token";
        options.CallbackPath = "/signin-provider";
        // SameAsRequest lets the correlation cookie be set over plain http.
        options.CorrelationCookie.SecurePolicy = CookieSecurePolicy.SameAsRequest;
    });

var app = builder.Build();
app.MapOAuthProvider();
app.MapGet("/login", () => Results.Challenge(new AuthenticationProperties { RedirectUri = "/" }, new[] { "Provider" }));
app.MapGet("/", (HttpContext context) => context.User.Identity.IsAuthenticated ? "Signed in" : "Signed out");
app.Run();
