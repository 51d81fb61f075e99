namespace Seldavex.Mobile.Client
{
    using System;
    using System.Collections.Generic;
    using Seldavex.Mobile.Core;

    /// <summary>
    /// Preauthenticate login attempts against the specified server using OAuth before relying on the
    /// UI or a backup (inner) authenticator implementation.
    /// </summary>
    public sealed class OAuthPreauthenticatorSlim : IAuthenticatorSlim
    {
        /// <summary>
        /// Optional. When null, any token failure is rethrown and a missing token raises
        /// OAuthAuthenticationSkippedException instead of falling back.
        /// </summary>
        private readonly IAuthenticatorSlim innerAuthenticator;
        private readonly IOAuthClient authenticationClient;
        private readonly IOAuthTokenStorage tokenStorage;
        private readonly string clientIdentifier;
        private readonly ServerUri serverUri;

        /// <summary>
        /// Initializes a new instance of the <see cref="OAuthPreauthenticatorSlim"/> class.
        /// </summary>
        /// <param name="innerAuthenticator">The inner authenticator.</param>
        /// <param name="authenticationClient">The OAuth client.</param>
        /// <param name="tokenStorage">Where to store the OAuth tokens. </param>
        /// <param name="clientIdentifier">The client identifier.</param>
        /// <param name="serverUri">The server URI.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="authenticationClient"/> was <c>null</c>.
        /// -or-
        /// <paramref name="tokenStorage"/> was <c>null</c>.
        /// -or-
        /// <paramref name="clientIdentifier"/> was <c>null</c>.
        /// -or-
        /// <paramref name="serverUri"/> was <c>null</c>.
        /// </exception>
        public OAuthPreauthenticatorSlim(IAuthenticatorSlim innerAuthenticator, IOAuthClient authenticationClient, IOAuthTokenStorage tokenStorage, string clientIdentifier, ServerUri serverUri)
        {
            if (authenticationClient == null)
            {
                throw new ArgumentNullException("authenticationClient");
            }
            if (tokenStorage == null)
            {
                throw new ArgumentNullException("tokenStorage");
            }
            if (clientIdentifier == null)
            {
                throw new ArgumentNullException("clientIdentifier");
            }
            if (serverUri == null)
            {
                throw new ArgumentNullException("serverUri");
            }

            this.innerAuthenticator = innerAuthenticator;
            this.authenticationClient = authenticationClient;
            this.tokenStorage = tokenStorage;
            this.clientIdentifier = clientIdentifier;
            this.serverUri = serverUri;
        }

        /// <summary>
        /// Returns null when no site is given, when storage yields no token, or when a client error
        /// occurs and an inner authenticator exists to fall back to.
        /// </summary>
        private async System.Threading.Tasks.Task<OAuthTokenAuthorization> GetToken(string siteIdentifier, System.Threading.CancellationToken cancellationToken)
        {
            // A null site skips OAuth entirely, so the caller goes straight to the inner
            // authenticator.
            if (siteIdentifier != null)
            {
                try
                {
                    var token = await OAuthTokenHelper.GetAccessToken(this.authenticationClient, this.tokenStorage, this.serverUri, this.clientIdentifier, siteIdentifier, cancellationToken).ConfigureAwait(false);
                    if (token != null)
                    {
                        return new OAuthTokenAuthorization(this.serverUri, token);
                    }
                }
                catch (ClientException ex)
                {
                    // Endpoint-not-found and connection failures are not reported to analytics;
                    // every other client error is tracked before logging.
                    if (!(ex is ClientEndpointNotFoundException) && !(ex is ClientConnectionFailedException))
                    {
                        var exAttrs = new Dictionary<string, string>();
                        exAttrs.Add(AnalyticsExAttrKey.ExceptionType.ToString(), ex.GetType().ToString());
                        exAttrs.Add(AnalyticsExAttrKey.FailureReason.ToString(), ex.Message);

                        var oauthException = ex as OAuthFailureException;
                        if (oauthException != null)
                        {
                            // Only OAuth failures carry a server error code, so the AppError
                            // attribute is added just for them.
                            exAttrs.Add(AnalyticsExAttrKey.Error.ToString(), oauthException.OAuthErrorCode.ToString());
                        }

                        Analytics.Instance.Track(Marker.OAuthPreauthenticator, exAttrs);
                    }
                        
                    Log.Debug(nameof(OAuthPreauthenticatorSlim), "Failed to get access token: {0}", ex);

                    // If an exception is thrown and we have an inner authenticator, swallow the exception and move along to the inner. Otherwise, rethrow.
                    if (this.innerAuthenticator == null)
                    {
                        throw;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Throws when there is no fallback, so Authenticate never dereferences a null inner
        /// authenticator.
        /// </summary>
        private void EnsureInnerAuthenticator()
        {
            if (this.innerAuthenticator == null)
            {
                var ex = new OAuthAuthenticationSkippedException();
                // The server address is attached to the exception only when analytics privacy
                // allows personal data.
                if (Analytics.Instance.Privacy == Analytics.PrivacyMode.Internal)
                {
                    ex.SetServer(serverUri);
                }
                throw ex;
            }
        }

        #region IAuthenticatorSlim methods
        /// <summary>
        /// Authenticate using the specified authenticator/task synchronization context.
        /// </summary>
        /// <returns>The authenticate.</returns>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="siteIdentifier">Site identifier to use.</param>
        public async System.Threading.Tasks.Task<LoginResult> Authenticate(System.Threading.CancellationToken cancellationToken, string siteIdentifier)
        {
            var token = await GetToken(siteIdentifier, cancellationToken).ConfigureAwait(false);
            if (token != null)
            {
                // The token alone carries no profile, so the user is a placeholder with empty
                // names and the site identifier used as both namespace and display name.
                return new LoginResult(new PortalUser { Username = string.Empty, DisplayName = string.Empty, SiteNameSpace = siteIdentifier, SiteDisplayName = siteIdentifier }).WithAuthorization(token);
            }

            // Reached when no token was obtained; must run before the inner call because the inner
            // authenticator may be null.
            EnsureInnerAuthenticator();
            return await this.innerAuthenticator.Authenticate(cancellationToken, siteIdentifier).ConfigureAwait(false);
        }
        #endregion
    }
}
