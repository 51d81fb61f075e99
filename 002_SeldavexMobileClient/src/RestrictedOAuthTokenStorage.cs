using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Decorator class that restricts access to <see cref="IOAuthTokenStorage"/> <c>GetToken</c>
    /// method calls depending on network connectivity and values set when constructing it. Read access is only allowed if online or <c>tokenReadAllowed</c> is
    /// <c>true</c>.
    /// </summary>
    /// <remarks>
    /// All other methods mostly just passthrough directly to the inner <see cref="IOAuthTokenStorage"/>, because we currently
    /// do not have an abstraction that distinguishes between those APIs and their intent is too ambiguous to guess whether it
    /// should be restricted for offline or only restricted for non-64bit platform support. Those can be reconsidered at any time.
    /// </remarks>
    public sealed class RestrictedOAuthTokenStorage : IOAuthTokenStorage
    {
        private readonly IOAuthTokenStorage innerTokenStorage;
        private readonly bool tokenReadAllowed;

        public RestrictedOAuthTokenStorage(IOAuthTokenStorage innerTokenStorage, bool tokenReadAllowed)
        {
            if (innerTokenStorage == null)
                throw new ArgumentNullException(nameof(innerTokenStorage));

            this.innerTokenStorage = innerTokenStorage;
            this.tokenReadAllowed = tokenReadAllowed;
        }

        /// <summary>
        /// Reads are allowed while the server is online, or at any time when the flag is set.
        /// </summary>
        private bool AllowTokenRead(ServerUri serverUri) => tokenReadAllowed || serverUri.IsOnline;

        /// <summary>
        /// The value passed to the constructor or a custom storage implementation.
        /// </summary>
        public string DeviceIdentifer => innerTokenStorage.DeviceIdentifer;

        /// <summary>
        /// The value passed to the constructor or a custom storage implementation.
        /// </summary>
        public string DeviceName => innerTokenStorage.DeviceName;

        /// <summary>
        /// Returns <c>null</c> when offline and token reads are not allowed, without calling inner implementation.
        /// </summary>
        public Task<OAuthTokenInfo> GetToken(ServerUri serverUri, string clientIdentifier, CancellationToken cancellationToken)
        {
            // When offline and not allowed, null is returned without calling the inner storage,
            // just as if no token were saved.
            if (AllowTokenRead(serverUri))
                return innerTokenStorage.GetToken(serverUri, clientIdentifier, cancellationToken);

            return Task.FromResult<OAuthTokenInfo>(null);
        }

        /// <summary>
        /// Not restricted: unlike GetToken, listing returns every token even offline, so the purger
        /// can still find tokens to clear.
        /// </summary>
        public Task<IReadOnlyList<OAuthTokenInfo>> GetTokens(ServerUri serverUri, CancellationToken cancellationToken)
        {
            return innerTokenStorage.GetTokens(serverUri, cancellationToken);
        }

        public Task SaveToken(ServerUri serverUri, OAuthTokenInfo tokenInfo, CancellationToken cancellationToken)
        {
            return innerTokenStorage.SaveToken(serverUri, tokenInfo, cancellationToken);
        }
        
        public Task ClearToken(ServerUri serverUri, string clientIdentifier, CancellationToken cancellationToken)
        {
            return innerTokenStorage.ClearToken(serverUri, clientIdentifier, cancellationToken);
        }
    }
}
