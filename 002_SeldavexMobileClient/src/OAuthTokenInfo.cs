using System;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Represents the token for OAuth access.
    /// </summary>
    public sealed class OAuthTokenInfo
    {
        /// <summary>
        /// Gets the OAuth client identifier.
        /// </summary>
        public string ClientIdentifier { get; }

        /// <summary>
        /// Gets the OAuth access token.
        /// </summary>
        public string AccessToken { get; }

        /// <summary>
        /// Gets the expiration time of the OAuth access token.
        /// </summary>
        public DateTimeOffset AccessTokenExpiration { get; }

        /// <summary>
        /// Gets the OAuth refresh token.
        /// </summary>
        public string RefreshToken { get; }

        /// <summary>
        /// Gets the OAuth XSRF token.
        /// </summary>
        public string XsrfToken { get; }

        /// <summary>
        /// Initializes a new <see cref="OAuthTokenInfo"/> object.
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown if any of the string parameters is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown if any of the string parameters is empty.
        /// </exception>
        public OAuthTokenInfo(string clientIdentifier, string accessToken, DateTimeOffset accessTokenExpiration, string refreshToken, string xsrfToken)
        {
            // All four strings must be non-null and non-empty; null throws ArgumentNullException
            // and "" throws ArgumentOutOfRangeException. The expiration is not checked, so a past
            // time is accepted.
            EnsureNonEmptyString(clientIdentifier, nameof(clientIdentifier));
            EnsureNonEmptyString(accessToken, nameof(accessToken));
            EnsureNonEmptyString(refreshToken, nameof(refreshToken));
            EnsureNonEmptyString(xsrfToken, nameof(xsrfToken));

            ClientIdentifier = clientIdentifier;
            AccessToken = accessToken;
            AccessTokenExpiration = accessTokenExpiration;
            RefreshToken = refreshToken;
            XsrfToken = xsrfToken;
        }

        #region Implementation details

        /// <summary>
        /// Only null and zero length are rejected, so a whitespace-only token passes.
        /// </summary>
        private static void EnsureNonEmptyString(string token, string parameterName)
        {
            if (token == null)
            {
                throw new ArgumentNullException(parameterName);
            }

            if (token.Length == 0)
            {
                throw new ArgumentOutOfRangeException(parameterName);
            }
        }

        #endregion
    }
}
