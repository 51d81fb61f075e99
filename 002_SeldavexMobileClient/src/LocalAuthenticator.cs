/*
 * Logs a user in with a username and password taken from a credential source, retrying until a
 * login result is obtained. Each attempt fetches the server's public key, encrypts the password
 * with it and sends the login. If the server answers with a site list instead of a user, a second
 * loop picks a site and logs in again for it. Rejected credentials are reported, invalidated and
 * asked for again, while other client errors and cancellations end the process. Credentials are
 * saved only once a login result exists.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
    public sealed class LocalAuthenticator : IAuthenticatorSlim
    {
        private readonly ILocalCredentialSource credentialSource;

        private readonly IServerLocalAuthentication server;
        private readonly ISiteSelector siteSelector;
        private readonly IAuthenticationErrorObserver errorObserver;

        /// <summary>
        /// Called on every core login to get the server URI and flag passed to the logon timing
        /// tracker.
        /// </summary>
        private readonly Func<Tuple<ServerUri, bool>> getAnalyticsDependencies;

        public LocalAuthenticator(
            ILocalCredentialSource credentialSource,
            IServerLocalAuthentication server,
            ISiteSelector siteSelector,
            IAuthenticationErrorObserver errorObserver,
            Func<Tuple<ServerUri, bool>> analyticsDependenciesDelegate
        )
        {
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

            if (analyticsDependenciesDelegate == null)
            {
                throw new ArgumentNullException("analyticsDependenciesDelegate");
            }

            this.credentialSource = credentialSource;
            this.server = server;
            this.siteSelector = siteSelector;
            this.errorObserver = errorObserver;

            this.getAnalyticsDependencies = analyticsDependenciesDelegate;
        }

        public async Task<LoginResult> Authenticate(CancellationToken cancellationToken, string siteIdentifier)
        {
            LoginResult loginResult = null;
            AuthInputResult<LocalCredentials> inputResult = null;
            // The loop repeats after rejected credentials, and also when the site step returns
            // null, as when the user dismisses the site picker, which leads back to the credential
            // prompt.
            while (loginResult == null)
            {
                cancellationToken.ThrowIfCancellationRequested();

                try
                {
                    inputResult = await credentialSource.GetCredentials(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

                    if (inputResult.IsCancelledByUser)
                    {
                        throw new AuthenticationCanceledException();
                    }

                    var credentials = inputResult.Result;
                    // Either the caller's token or the token returned with the input can cancel
                    // the login that follows.
                    var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, inputResult.CancellationToken);
                    Analytics.Instance.Track(Marker.LoginType, AnalyticsAttrKey.Type.ToString(), "Local");
                    // The first attempt sends no site, so the server either logs the user in or
                    // returns the sites to choose from.
                    loginResult = await CoreAuthenticate(null, credentials, cts.Token).ConfigureAwait(continueOnCapturedContext: false);

                    // Example: a result with a null User and a non-null SiteList moves to site
                    // selection with the same credentials, while a result that has a User is
                    // returned as is.
                    if ((loginResult != null) && (loginResult.User == null) && (loginResult.SiteList != null))
                    {
                        loginResult = await AuthenticateToASite(siteIdentifier, loginResult.SiteList, credentials, cts.Token).
                            ConfigureAwait(continueOnCapturedContext: false);
                    }

                    // Save credentials only after a successful login attempt.
                    if (loginResult != null)
                    {
                        credentialSource.SaveCredentials(credentials);
                    }
                }
                catch (ClientException error)
                {
                    // Only AuthenticationFailed is treated as retryable; any other error code
                    // leaves the method.
                    if (error.ErrorCode == ClientErrorCode.AuthenticationFailed)
                    {
                        errorObserver.OnError(error);

                        credentialSource.InvalidateCredentials();
                        loginResult = null;
                    }
                    else
                    {
                        throw;
                    }
                }
                catch (OperationCanceledException)
                {
                    // A cancellation counts as the user aborting only when the input's
                    // cancellation reason says so; any other cancellation propagates unchanged.
                    if ((inputResult != null) && (inputResult.CancellationReason == CancellationReason.AbortAuthenticationProcess))
                    {
                        throw new AuthenticationCanceledException();
                    }

                    throw;
                }
            }

            return loginResult;
        }

        /// <summary>
        /// Returns null when the user cancels site selection or aborts through the input token,
        /// which sends Authenticate back to asking for credentials.
        /// </summary>
        private async Task<LoginResult> AuthenticateToASite(
            string siteIdentifier, IReadOnlyList<Site> siteList, LocalCredentials credentials, CancellationToken cancellationToken)
        {
            LoginResult loginResultWithSite = null;
            AuthInputResult<Site> inputResult = null;
            while (loginResultWithSite == null)
            {
                cancellationToken.ThrowIfCancellationRequested();

                try
                {
                    CancellationToken inputCancellationToken = CancellationToken.None;

                    // A site supplied by the caller is tried first without prompting; after any
                    // failure siteIdentifier is cleared, so later rounds ask the selector.
                    if (siteIdentifier == null)
                    {
                        inputResult = await siteSelector.GetSite(siteList, cancellationToken).
                            ConfigureAwait(continueOnCapturedContext: false);

                        if (inputResult.IsCancelledByUser)
                        {
                            return null;
                        }

                        siteIdentifier = inputResult.Result.Identifier;
                        inputCancellationToken = inputResult.CancellationToken;
                    }

                    var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, inputCancellationToken);
                    loginResultWithSite = await CoreAuthenticate(siteIdentifier, credentials, cts.Token).ConfigureAwait(continueOnCapturedContext: false);

                    // A site login that still has no user is turned into an error, so it is
                    // reported and the site is asked for again.
                    if (loginResultWithSite.User == null)
                    {
                        throw new ClientException(ClientErrorCode.Unspecified);
                    }

                    // The site list from the first login is attached to the returned result.
                    loginResultWithSite = loginResultWithSite.SetSiteList(siteList);
                }
                catch (ClientException error)
                {
                    errorObserver.OnError(error);

                    // Prompt for a site at the appropriate level.
                    siteIdentifier = null;
                    loginResultWithSite = null;
                }
                catch (OperationCanceledException)
                {
                    if ((inputResult != null) && (inputResult.CancellationReason == CancellationReason.AbortAuthenticationProcess))
                    {
                        return null;
                    }

                    throw;
                }
            }

            return loginResultWithSite;
        }

        private async Task<LoginResult> CoreAuthenticate(string siteIdentifier, LocalCredentials credentials, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Fetched on each call, so the tracked server URI and flag reflect their values at the
            // time of this attempt.
            var analyticsDependencies = getAnalyticsDependencies.Invoke();
            // The timing scope is disposed when the using block ends, whether the login returns or
            // throws.
            using (Analytics.Instance.TrackTimeServerLogon((Uri)analyticsDependencies.Item1, siteIdentifier, analyticsDependencies.Item2))
            {
                try
                {
                    // A fresh public key is requested on every attempt, and its identifier is sent
                    // along with the encrypted password.
                    var encryptionKey = await server.GetPublicKey(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                    var encryptedPassword = encryptionKey.Encrypt(credentials.Password);

                    // Checked again after the key round trip, so a cancellation during it stops
                    // the login request from being sent.
                    cancellationToken.ThrowIfCancellationRequested();

                    return await server.Login(siteIdentifier, credentials.Username, encryptedPassword,
                        encryptionKey.KeyIdentifier, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (ClientException error)
                {
                    // Logs the username and the error, then rethrows so that the callers' retry
                    // logic still sees the error.
                    Log.Error(this, "Exception signing in as user '{0}': {1}", credentials.Username, error);
                    throw;
                }
            }
        }
    }
}
