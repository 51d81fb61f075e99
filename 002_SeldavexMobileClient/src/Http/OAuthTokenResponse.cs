/*
 * Immutable model of a successful OAuth token reply. Json.NET builds it through the constructor,
 * matching the JsonProperty names on the parameters. The constructor throws on a missing or empty
 * token, or on any token_type other than Bearer, so a partial reply fails while it is being built
 * instead of yielding a half-filled object.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Newtonsoft.Json;

namespace Seldavex.Mobile.Client.Http
{
    public sealed class OAuthTokenResponse
    {
        public string AccessToken { get; }
        public string RefreshToken { get; }
        public string XsrfToken { get; }
        public TimeSpan AccessTokenExpirationInterval { get; }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0"), SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        public OAuthTokenResponse([JsonProperty("access_token")] string accessToken, [JsonProperty("refresh_token")] string refreshToken, [JsonProperty("token_type")] string tokenType, [JsonProperty("xsrf_token")] string xsrfToken, [JsonProperty("expires_in")] int expiresInSeconds)
        {
            EnsureNonEmptyString(accessToken, nameof(accessToken));
            EnsureNonEmptyString(refreshToken, nameof(refreshToken));
            EnsureNonEmptyString(tokenType, nameof(tokenType));
            EnsureNonEmptyString(xsrfToken, nameof(xsrfToken));

            // A negative expires_in is clamped to 0; for example, -30 gives a zero interval, so
            // the token counts as expiring at the moment it is received.
            if (expiresInSeconds < 0)
                expiresInSeconds = 0;

            // The check is exact and case-sensitive, so "bearer" is rejected.
            if (!string.Equals("Bearer", tokenType, StringComparison.Ordinal))
                throw new ArgumentOutOfRangeException(nameof(tokenType));

            AccessToken = accessToken;
            RefreshToken = refreshToken;
            XsrfToken = xsrfToken;
            AccessTokenExpirationInterval = TimeSpan.FromSeconds(expiresInSeconds);
        }

        private static void EnsureNonEmptyString(string token, string parameterName)
        {
            // Null throws ArgumentNullException and empty throws ArgumentOutOfRangeException, both
            // naming the constructor parameter.
            if (token == null)
                throw new ArgumentNullException(parameterName);
            if (token.Length == 0)
                throw new ArgumentOutOfRangeException(parameterName);
        }
    }
}
