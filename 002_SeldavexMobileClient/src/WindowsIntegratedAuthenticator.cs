/*
 * Performs one Kerberos login against a fixed URI. When the server answers with a site list but no
 * user, it loops over site selection and repeated logins until one returns a user. A
 * ClientException reaching Authenticate is logged, reported to the error observer and rethrown;
 * there is no outer retry.
 */
namespace Seldavex.Mobile.Client
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Seldavex.Mobile.Core;

    public class WindowsIntegratedAuthenticator : IAuthenticatorSlim
    {
        private readonly Uri kerberosLoginUri;
        private readonly IServerWindowsIntegratedAuthentication server;
        private readonly ISiteSelector siteSelector;
        private readonly IAuthenticationErrorObserver errorObserver;

        public WindowsIntegratedAuthenticator(
            Uri kerberosLoginUri,
            IServerWindowsIntegratedAuthentication server,
            ISiteSelector siteSelector,
            IAuthenticationErrorObserver errorObserver)
        {
            if(kerberosLoginUri == null)
            {
                throw new ArgumentNullException("kerberosLoginUri");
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

            this.kerberosLoginUri = kerberosLoginUri;
            this.server = server;
            this.siteSelector = siteSelector;
            this.errorObserver = errorObserver;
        }

        /// <summary>
        /// A null server result is turned into a WindowsIntegratedException. A null from the site
        /// step, caused by user cancellation or abort, is returned to the caller as is.
        /// </summary>
        public async Task<LoginResult> Authenticate(CancellationToken cancellationToken, string siteIdentifier)
        {
            cancellationToken.ThrowIfCancellationRequested();

            LoginResult loginResult;
            try
            {
                Analytics.Instance.Track(Marker.LoginType, AnalyticsAttrKey.Type.ToString(), "WindowsIntegrated");

                loginResult = await this.server.Login(
                    siteIdentifier,
                    this.kerberosLoginUri,
                    cancellationToken)
                    .ConfigureAwait(false);

                if (loginResult == null)
                {
                    throw new Core.WindowsIntegratedException("null login result");
                }

                if (loginResult.User == null && 
                    loginResult.SiteList != null)
                {
                    loginResult = await this.AuthenticateToASite(
                        siteIdentifier,
                        loginResult.SiteList,
                        cancellationToken);
                }
            }
            catch (ClientException coreException)
            {
                // The three log lines record the exception, the login URI and the requested site
                // identifier, which may be null.
                Log.Error("WindowsIntegratedAuthenticator", "Exception signing in with Kerberos: {0}", coreException);
                Log.Error("WindowsIntegratedAuthenticator", "Exception w/Kerberos, kerberosLoginUri: {0}", this.kerberosLoginUri);
                Log.Error("WindowsIntegratedAuthenticator", "Exception w/Kerberos, siteIdentifier: {0}", siteIdentifier);

                this.errorObserver.OnError(coreException);
                throw;
            }

            return loginResult;
        }

        /// <summary>
        /// Tries the given site first. On a ClientException, including the one thrown for a missing
        /// result or user, the identifier is cleared so the next pass asks the selector, repeating
        /// until a login returns a user or the user cancels.
        /// </summary>
        private async Task<LoginResult> AuthenticateToASite(
            string siteIdentifier,
            System.Collections.Generic.IReadOnlyList<Site> siteList,
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            LoginResult loginResultWithSite = null;
            // Kept outside the loop and never reset, so a cancellation is judged by the most
            // recent selector input, if any.
            AuthInputResult<Site> inputResult = null;

            while (loginResultWithSite == null)
            {
                try
                {
                    // Without a selected site, only the caller's token applies.
                    var ct = CancellationToken.None;
                    if (siteIdentifier == null)
                    {
                        // The selector may be asked repeatedly with the same list after failed
                        // logins.
                        inputResult = await this.siteSelector.GetSite(siteList, cancellationToken);

                        if (inputResult.IsCancelledByUser)
                        {
                            return null;
                        }

                        siteIdentifier = inputResult.Result.Identifier;
                        ct = inputResult.CancellationToken;
                    }

                    var cts = CancellationTokenSource.CreateLinkedTokenSource(
                        cancellationToken,
                        ct);

                    // The same Kerberos URI is used, now together with the site identifier, for
                    // example the one the selector just picked.
                    loginResultWithSite = await this.server.Login(
                        siteIdentifier,
                        this.kerberosLoginUri,
                        cts.Token);

                    if (loginResultWithSite == null || loginResultWithSite.User == null)
                    {
                        throw new ClientException(ClientErrorCode.KerberosAuthenticationFailed);
                    }

                    // The site list from the first login is attached to the successful result.
                    loginResultWithSite = loginResultWithSite.SetSiteList(siteList);
                }
                catch (ClientException coreException)
                {
                    this.errorObserver.OnError(coreException);
                    siteIdentifier = null;
                    loginResultWithSite = null;
                }
                catch(OperationCanceledException)
                {
                    // An abort from the selector ends with null; any other cancellation
                    // propagates.
                    if (inputResult != null && inputResult.CancellationReason == CancellationReason.AbortAuthenticationProcess)
                    {
                        return null;
                    }
                    throw;
                }
            }

            return loginResultWithSite;
        }
    }
}
