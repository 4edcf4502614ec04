// Stand-in for the OAuth provider, which cannot be reached here: /authorize sends the browser back
// with a code and the same state, /token answers an access token.
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.WebUtilities;

namespace Stubs
{
    public static class OAuthProvider
    {
        public static void MapOAuthProvider(this IEndpointRouteBuilder endpoints)
        {
            endpoints.MapGet("/authorize", (string redirect_uri, string state) => Results.Redirect(QueryHelpers.AddQueryString(redirect_uri,
                new Dictionary<string, string> { ["code"] = Guid.NewGuid().ToString(), ["state"] = state })));
            endpoints.MapPost("/token", () => Results.Json(new { access_token = Guid.NewGuid().ToString(), token_type = "Bearer" }));
        }
    }
}
