/*
 * Wraps another authenticator and, after it logs in, tries to exchange the workgroup session for
 * OAuth tokens, one request per client identifier, saving each issued token. The first token
 * obtained replaces the login result's authorization with a token-based one. When there is no
 * authorization or session, when the server uses a flagged external proxy connection, or when
 * issuing fails with a ClientException, the original result comes back unchanged. Authenticate
 * passes false for reusing stored tokens, so the storage lookup branch of GetTokens is not taken
 * from here.
 */
namespace Seldavex.Mobile.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Seldavex.Mobile.Core;
    using System.Collections.Concurrent;
    using System.Reactive.Linq;
    using System.Reactive.Threading.Tasks;
    using System.Reactive;

    public sealed class OAuthPostauthenticatorSlim : IAuthenticatorSlim
    {
        private readonly IAuthenticatorSlim innerAuthenticator;
        private readonly IOAuthClient authenticationClient;
        private readonly IOAuthTokenStorage tokenStorage;
        /// <summary>
        /// Enumerated once per phase of GetTokens; its order decides which request runs first,
        /// because Concat keeps per-identifier order.
        /// </summary>
        private readonly IEnumerable<string> clientIdentifiers;

        public OAuthPostauthenticatorSlim(
            IAuthenticatorSlim innerAuthenticator,
            IOAuthClient authenticationClient,
            IOAuthTokenStorage tokenStorage,
            IEnumerable<string> clientIdentifiers)
        {
            if (innerAuthenticator == null)
            {
                throw new ArgumentNullException("innerAuthenticator");
            }

            if (authenticationClient == null)
            {
                throw new ArgumentNullException("authenticationClient");
            }

            if (tokenStorage == null)
            {
                throw new ArgumentNullException("tokenStorage");
            }

            if (clientIdentifiers == null)
            {
                throw new ArgumentNullException("clientIdentifiers");
            }

            this.innerAuthenticator = innerAuthenticator;
            this.authenticationClient = authenticationClient;
            this.tokenStorage = tokenStorage;
            this.clientIdentifiers = clientIdentifiers;
        }

        /// <summary>
        /// With storage allowed, reads a stored token for each client identifier one after another
        /// and returns the non-null ones if any exist. Otherwise, or when storage is not allowed,
        /// it requests a fresh token per identifier from the session and saves each one before
        /// returning them.
        /// </summary>
        private async Task<IReadOnlyList<OAuthTokenInfo>> GetTokens(
            ServerUri server,
            string sessionIdentifier,
            CancellationToken cancellationToken,
            bool canUseTokensInStorage)
        {
            if (canUseTokensInStorage)
            {
                var tokenInfos = await this.clientIdentifiers.ToObservable().Select(clientIdentifier =>
                Observable.FromAsync(cancellationTokenForGetToken =>
                    this.tokenStorage.GetToken(server, clientIdentifier, cancellationTokenForGetToken)))
                    .Concat()
                    .Where(tokenInfo => tokenInfo != null)
                    .ToArray()
                    .ToTask(cancellationToken)
                    .ConfigureAwait(false);

                if (tokenInfos.Length > 0)
                {
                    Log.Debug("OAuthPostauthenticatorSlim", "Found stored tokens");

                    return tokenInfos;
                }

                Log.Debug("OAuthPostauthenticatorSlim", "No stored tokens found");
            }

            // Concat subscribes to each identifier's request only after the previous one
            // completes, so the requests run one at a time. Each request is retried once on error,
            // and a failure on the second attempt ends the whole sequence with that exception.
            // ToList gathers every issued token before any is saved, so nothing is stored if any
            // request fails. The saves are merged by SelectMany and may overlap, so the array
            // follows save completion order.
            var issuedTokensList = await this.clientIdentifiers.ToObservable().Select(clientIdentifier =>
            Observable.Retry(
                Observable.FromAsync(cancellationTokenForGetToken =>
                    this.authenticationClient.GetTokenFromSession(
                        server,
                        clientIdentifier,
                        sessionIdentifier,
                        this.tokenStorage.DeviceIdentifer,
                        this.tokenStorage.DeviceName,
                        cancellationTokenForGetToken))
                        // Limit to a maximum of 2 attempts (default for retry is int.MaxValue)
                        ,
                        2))
            .Concat()
            .ToList()
            .SelectMany(
                issuedTokenList => issuedTokenList.ToObservable(),
                (issuedTokenList, issuedToken) => new { issuedTokenList = issuedTokenList, issuedToken = issuedToken })
            .SelectMany(
                b =>
                Observable.FromAsync(
                    ct => this.tokenStorage.SaveToken(server, b.issuedToken, ct)),
                (b, _) => b.issuedToken)
            .ToArray()
            .ToTask(cancellationToken)
            .ConfigureAwait(false);

            if (issuedTokensList.Length > 0)
            {
                Log.Debug("OAuthPostauthenticatorSlim", "Created tokens");
            }

            return issuedTokensList;
        }

        /// <summary>
        /// Returns the source result untouched at each early exit: no authorization, no workgroup
        /// session, or a proxy connection whose second item is true and whose host equals the
        /// server's host.
        /// </summary>
        private async Task<LoginResult> GetTokenFromSession(LoginResult sourceLoginResult, CancellationToken cancellationToken, bool canUseTokensInStorage)
        {
            var authorization = sourceLoginResult.Authorization;
            if (authorization == null)
            {
                return sourceLoginResult;
            }

            var server = authorization.Server;
            var workgroupSessionIdentifier = authorization.WorkgroupSessionIdentifier;
            if (workgroupSessionIdentifier == null)
            {
                return sourceLoginResult;
            }

            // Don't issue tokens when using external proxy authorization
            if (AppState.ProxyAuthConnection != null && AppState.ProxyAuthConnection.Item2 && AppState.ProxyAuthConnection.Item1.Host.Equals(((Uri)server).Host))
            {
                return sourceLoginResult;
            }

            // Only the first token is attached. For example, with two client identifiers that each
            // issue a token, both are saved but one authorization is built.
            try
            {
                var tokenInfo = (await this
                        .GetTokens(server, workgroupSessionIdentifier, cancellationToken, canUseTokensInStorage)
                        .ConfigureAwait(false))
                    .FirstOrDefault();

                return tokenInfo == null
                    ? sourceLoginResult
                    : sourceLoginResult.WithAuthorization(new OAuthTokenAuthorization(server, tokenInfo));
            }
            catch (ClientException coreException)
            {
                //Only report unknown issues, not connectivity exceptions.
                if (!coreException.IsConnectivityException)
                {
                    // Analytics receives the exception type and message, plus the OAuth error code
                    // when the exception is an OAuthFailureException.
                    Dictionary<string, string> eventProps = new Dictionary<string, string>();
                    eventProps.Add(AnalyticsExAttrKey.ExceptionType.ToString(), coreException.GetType().ToString());
                    eventProps.Add(AnalyticsExAttrKey.FailureReason.ToString(), coreException.Message);

                    OAuthFailureException oauthException = coreException as OAuthFailureException;
                    if (oauthException != null)
                    {
                        eventProps.Add(AnalyticsExAttrKey.Error.ToString(), oauthException.OAuthErrorCode.ToString());
                    }

                    Analytics.Instance.Track(Marker.OAuthPostAuthenticator, eventProps);
                }

                // Logged for every ClientException, connectivity or not. The method then falls
                // through and returns the unchanged login result, while other exception types
                // propagate.
                Log.Error(this, "Failed to issue tokens: {0}", coreException);
            }

            return sourceLoginResult;
        }

        /// <summary>
        /// The inner authenticator runs first and any exception it throws propagates. Token
        /// exchange on this path never reads stored tokens.
        /// </summary>
        public async Task<LoginResult> Authenticate(CancellationToken cancellationToken, string siteIdentifier)
        {
            var loginResult = await this
                .innerAuthenticator
                .Authenticate(cancellationToken, siteIdentifier)
                .ConfigureAwait(false);

            return await this
                .GetTokenFromSession(loginResult, cancellationToken, canUseTokensInStorage: false)
                .ConfigureAwait(false);
        }
    }
}
