/*
 * Runs a SAML login loop: it asks a credential source for an authentication URL built from the
 * pre-authentication URL and logs in with it through the server. When the server returns a site
 * list but no user, a second loop picks a site and logs in to it. Client errors are reported to an
 * error observer and cause stored SAML credentials to be invalidated before the loop retries,
 * except AuthenticationFailed, which is rethrown. User cancellation of the URL request becomes
 * AuthenticationCanceledException, while cancellation inside site selection yields null.
 */
namespace Seldavex.Mobile.Client
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Seldavex.Mobile.Core;
    using Seldavex.Mobile.Client.Http;

    public class SamlAuthenticator : IAuthenticatorSlim
    {
        private readonly Uri samlPreAuthenticationUrl;
        private readonly ISamlCredentialSource credentialSource;
        /// <summary>
        /// Used only when the site login goes through a fresh SAML URL, separately from the source
        /// used for the first login.
        /// </summary>
        private readonly ISamlCredentialSource siteCredentialSource;
        private readonly IServerSamlAuthentication server;
        private readonly ISiteSelector siteSelector;
        private readonly IAuthenticationErrorObserver errorObserver;

        public SamlAuthenticator(
            Uri samlPreauthenticationUrl,
            ISamlCredentialSource credentialSource,
            IServerSamlAuthentication server,
            ISiteSelector siteSelector,
            IAuthenticationErrorObserver errorObserver,
            ISamlCredentialSource siteCredentialSource)
        {
            if (samlPreauthenticationUrl == null)
            {
                throw new ArgumentNullException("samlPreauthenticationUrl");
            }

            if (credentialSource == null)
            {
                throw new ArgumentNullException("credentialSource");
            }

            if (server == null)
            {
                throw new ArgumentNullException("server");
            }

            if (siteSelector == null)
            {
                throw new ArgumentNullException("siteSelector");
            }

            if (errorObserver == null)
            {
                throw new ArgumentNullException("errorObserver");
            }

            if (siteCredentialSource == null)
            {
                throw new ArgumentNullException("siteCredentialSource");
            }

            this.samlPreAuthenticationUrl = samlPreauthenticationUrl;
            this.credentialSource = credentialSource;
            this.server = server;
            this.siteSelector = siteSelector;
            this.errorObserver = errorObserver;
            this.siteCredentialSource = siteCredentialSource;
        }

        /// <summary>
        /// Loops until a non-null login result arrives. A null from the server, or a null from the
        /// site step after credentials are invalidated, both send it round again with a new URL
        /// request.
        /// </summary>
        public async Task<LoginResult> Authenticate(CancellationToken cancellationToken, string siteIdentifier)
        {
            LoginResult loginResult = null;
            while (loginResult == null)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var preAuthenticationUrl = this.AddSiteToSamlPreauthenticationUrl(siteIdentifier);

                AuthInputResult<Uri> inputResult = null;
                try
                {
                    Analytics.Instance.Track(Marker.LoginType, AnalyticsAttrKey.Type.ToString(), "SAML");

                    inputResult = await this.credentialSource.GetAuthenticationUrl(
                        preAuthenticationUrl,
                        cancellationToken).
                        ConfigureAwait(false);

                    if (inputResult.IsCancelledByUser)
                    {
                        throw new AuthenticationCanceledException();
                    }

                    var authenticationUrl = inputResult.Result;

                    // Links the caller's token with the one carried by the input result, so the
                    // receiver of the URL request can also cancel the login it led to.
                    var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, inputResult.CancellationToken);

                    loginResult = await this.CoreSamlAuthenticate(
                        cts.Token,
                        authenticationUrl,
                        null)
                        .ConfigureAwait(false);

                    // A result with a site list but no user triggers site selection; the list is
                    // passed on so it can be attached to the final result.
                    if (loginResult != null &&
                        loginResult.User == null &&
                        loginResult.SiteList != null)
                    {
                        loginResult = await this.AuthenticateToASite(
                            siteIdentifier,
                            loginResult.SiteList,
                            cancellationToken);

                        if(loginResult == null)
                        {
                            await this.InvalidateCredentials(preAuthenticationUrl);
                        }
                    }
                }
                catch (ClientException coreException)
                {
                    // Every ClientException is reported and clears the stored SAML credentials.
                    // Only AuthenticationFailed leaves the loop; any other code leads to a fresh
                    // URL request.
                    this.errorObserver.OnError(coreException);
                    await this.InvalidateCredentials(preAuthenticationUrl);
                    loginResult = null;

                    if (coreException.ErrorCode == ClientErrorCode.AuthenticationFailed)
                    {
                        throw;
                    }
                }
                catch(OperationCanceledException)
                {
                    // Credentials are cleared on any cancellation. Only a cancellation whose input
                    // result carries AbortAuthenticationProcess becomes
                    // AuthenticationCanceledException; others propagate as
                    // OperationCanceledException.
                    await this.InvalidateCredentials(preAuthenticationUrl);
                    if (inputResult != null && inputResult.CancellationReason == CancellationReason.AbortAuthenticationProcess)
                    {
                        throw new AuthenticationCanceledException();
                    }

                    throw;
                }

                inputResult = null;
            }

            return loginResult;
        }

        /// <summary>
        /// Invalidation failures are logged and swallowed, so they never replace the caller's own
        /// exception or retry flow.
        /// </summary>
        private async Task InvalidateCredentials(Uri uri)
        {
            try
            {
                await this.credentialSource.InvalidateSamlCredentials(uri);
            }
            catch (Exception e)
            {
                Log.Warn(this, "Exception occured while cleaning saml credentials: {0}", e);
            }
        }

        /// <summary>
        /// Repeats until a site login yields a user; without a site identifier it asks the
        /// selector, and a user cancellation returns null. For hosts that UriUtil does not report
        /// as online, the server switches site directly; otherwise a new SAML URL targeting the
        /// site is requested and used to log in. A ClientException, including the one thrown for a
        /// result without a user, clears the identifier so the next pass asks the selector again.
        /// </summary>
        private async Task<LoginResult> AuthenticateToASite(
            string siteIdentifier, 
            IReadOnlyList<Site> siteList, 
            CancellationToken cancellationToken)
        {
            LoginResult loginResult = null;
            while (loginResult == null)
            {
                cancellationToken.ThrowIfCancellationRequested();

                AuthInputResult<Site> authInput = null;
                try
                {
                    // Stays None when the caller supplied the identifier, so only the caller's
                    // token can cancel that attempt.
                    var ct = CancellationToken.None;

                    if (siteIdentifier == null)
                    {
                        authInput = await this.siteSelector.GetSite(siteList, cancellationToken).ConfigureAwait(false);

                        if (authInput.IsCancelledByUser)
                        {
                            return null;
                        }

                        siteIdentifier = authInput.Result.Identifier;
                        ct = authInput.CancellationToken;
                    }

                    var cts = CancellationTokenSource.CreateLinkedTokenSource(
                        cancellationToken, 
                        ct);

                    if (!UriUtil.IsOnlineUriString(this.samlPreAuthenticationUrl.Host))
                    {
                        loginResult = await this.server.SwitchSite(siteIdentifier, cts.Token);
                    }
                    else
                    {
                        var authenticationUrl = this.AddSiteToSamlPreauthenticationUrl(siteIdentifier);

                        var url = await this.siteCredentialSource.GetAuthenticationUrl(
                            authenticationUrl, cts.Token).ConfigureAwait(false);

                        if (url.IsCancelledByUser)
                        {
                            return null;
                        }

                        loginResult = await this.CoreSamlAuthenticate(
                            cts.Token,
                            url.Result,
                            siteIdentifier)
                            .ConfigureAwait(false);
                    }

                    if (loginResult.User == null)
                    {
                        throw new ClientException(ClientErrorCode.SamlAuthenticationFailed);
                    }

                    // The site list received from the first login is attached to the successful
                    // result.
                    loginResult = loginResult.SetSiteList(siteList);
                }
                catch (ClientException coreException)
                {
                    this.errorObserver.OnError(coreException);
                    siteIdentifier = null;
                    loginResult = null;
                }
                catch(OperationCanceledException)
                {
                    // An abort requested through the selector's input ends site selection with
                    // null, so the outer loop invalidates credentials and starts over.
                    if (authInput != null && authInput.CancellationReason == CancellationReason.AbortAuthenticationProcess)
                    {
                        return null;
                    }
                    throw;
                }

                authInput = null;
            }

            return loginResult;
        }

        /// <summary>
        /// For a null identifier the configured URL is returned as is. Otherwise target_site=
        /// followed by the identifier, concatenated without encoding, is appended to its query
        /// through AppendQuery.
        /// </summary>
        private Uri AddSiteToSamlPreauthenticationUrl(string siteIdentifier)
        {
            if (siteIdentifier == null)
            {
                return this.samlPreAuthenticationUrl;
            }

            var samlPreauthenticationPageUriBuilder =
                new UriBuilder(this.samlPreAuthenticationUrl);
            samlPreauthenticationPageUriBuilder.AppendQuery("target_site=" + siteIdentifier);
            return samlPreauthenticationPageUriBuilder.Uri;
        }

        /// <summary>
        /// Times the server logon for analytics, keyed by the pre-authentication URL and site
        /// identifier. The timing scope ends when the login completes or throws.
        /// </summary>
        private async Task<LoginResult> CoreSamlAuthenticate(
            CancellationToken cancellationToken,
            Uri authenticationUrl,
            string siteIdentifier)
        {
            using (Analytics.Instance.TrackTimeServerLogon(this.samlPreAuthenticationUrl, siteIdentifier, false))
            {
                return await this.server.SamlLogin(
                siteIdentifier,
                authenticationUrl,
                cancellationToken).
                ConfigureAwait(false);
            }
        }
    }
}
