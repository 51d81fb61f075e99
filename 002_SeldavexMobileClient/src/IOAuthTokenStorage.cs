using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Handles storing and retreiving OAuth tokens and OAuthTokens.
    /// </summary>
    public interface IOAuthTokenStorage
    {
        string DeviceIdentifer { get; }

        string DeviceName { get; }

        /// <summary>
        /// Looks up the token stored for this server and client identifier.
        /// </summary>
        Task<OAuthTokenInfo> GetToken(ServerUri serverUri, string clientIdentifier, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Returns every token stored for the server.
        /// </summary>
        Task<IReadOnlyList<OAuthTokenInfo>> GetTokens(ServerUri serverUri, System.Threading.CancellationToken cancellationToken);

        Task SaveToken(ServerUri serverUri, OAuthTokenInfo tokenInfo, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Deletes the specified clientIdentifier if null or empty. Otherwise riases exception.
        /// </summary>
        /// <param name="serverUri">The server Uri.</param>
        /// <param name="clientIdentifier">The client identifier.</param>
        /// <param name="cancellationToken">Flag indicating whether the operation should be canceled.</param>
        /// <exception cref="ClientException">OAuthToken does not have a client identifier.</exception>
        Task ClearToken(ServerUri serverUri, string clientIdentifier, System.Threading.CancellationToken cancellationToken);
    }
}
