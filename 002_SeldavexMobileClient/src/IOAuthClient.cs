using System;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Acquires (returns) valid OAuthTokenInfo or throws an exception.
    /// </summary>
    /// <remarks>
    /// On exception, a specific OAuth error code should be put in the resulting ClientException's ErrorCode.
    /// Callers must not register the IOAuthClient instance as a dependency-injected singleton as it may have built-in
    /// assumptions about the server or authentication.
    /// </remarks>
    public interface IOAuthClient
    {
        /// <summary>
        /// Exchanges a live web session for an OAuth token tied to this device. Failures should
        /// carry an OAuth error code in the ClientException.
        /// </summary>
        Task<OAuthTokenInfo> GetTokenFromSession(ServerUri serverUri, string clientIdentifier, string sessionIdentifier, string deviceIdentifier,
          string deviceName, CancellationToken cancellationToken);

        /// <summary>
        /// Gets an OAuth token given a Refresh Token
        /// </summary>
        /// <param name="serverUri">Server URL to get the token from</param>
        /// <param name="clientIdentifier">Client identifier</param>
        /// <param name="refreshToken">RefreshToken that can be used to get an OAuthTokenInfo</param>
        /// <param name="siteNamespace">Site</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns></returns>
        Task<OAuthTokenInfo> GetTokenFromRefreshToken(ServerUri serverUri, string clientIdentifier, string refreshToken, string siteNamespace, CancellationToken cancellationToken);

        /// <summary>
        /// Revokes an Access Token
        /// </summary>
        /// <param name="serverUri">Uri of the server</param>
        /// <param name="accessToken">Access token to remove from the server</param>
        /// <param name="cancellationToken">Cancellation token</param>
        Task RevokeAccessToken(ServerUri serverUri, string accessToken, CancellationToken cancellationToken);

        /// <summary>
        /// Revokes a Refresh Token
        /// </summary>
        /// <param name="serverUri">Uri of the server</param>
        /// <param name="refreshToken">Refresh token to remove from the server</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task RevokeRefreshToken(ServerUri serverUri, string refreshToken, CancellationToken cancellationToken);
    }
}
