using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Client.Http;
using System.Reactive.Subjects;
using Seldavex.Mobile.Resources;
using System.Reactive.Threading.Tasks;
using System.Reactive;
using System.Reactive.Linq;

namespace Seldavex.Mobile.ViewModel
{
    /// <summary>
    /// A central point to control the authentication workflow prior to a SessionViewModel being created.
    /// This object is responsible for executing the small steps we take to get to an authenticated connection.
    /// </summary>
    public sealed class AuthenticationController
    {
        /// <summary>
        /// Constant for Data dictionary key to indicate serverInfo to possibly clear.
        /// </summary>
        public const string ServerInfoToClear = "serverInfo";

        private readonly IHttpClientSession httpSession;
        private readonly IAuthenticatorSlimFactory authenticatorFactory;
        private readonly ISlimSavedSession savedSession;
        private readonly IAuthenticationErrorObserver errorObserver;
        private readonly bool requireSavedSession;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="httpSession">The HttpClientSession this controller will use in states before a ServerUri and IHttpClientAuthenticator
        ///                           are determined.</param>
        /// <param name="authenticatorFactory">The factory object this controller will use to create authenticators.</param>
        /// <param name="savedSession">The saved session object that will be used to look up or save session info.</param>
        /// <param name="requireSavedSession">If true, only use a saved session.</param>
        /// <param name="errorObserver">The observer that is told about authentication errors.</param>
        public AuthenticationController(IHttpClientSession httpSession, IAuthenticatorSlimFactory authenticatorFactory, ISlimSavedSession savedSession,
            bool requireSavedSession, IAuthenticationErrorObserver errorObserver)
        {
            if (httpSession == null)
            {
                throw new ArgumentNullException(nameof(httpSession));
            }

            if (authenticatorFactory == null)
            {
                throw new ArgumentNullException(nameof(authenticatorFactory));
            }

            if (savedSession == null)
            {
                throw new ArgumentNullException(nameof(savedSession));
            }
            
            if (errorObserver == null)
            {
                throw new ArgumentNullException(nameof(errorObserver));
            }

            this.httpSession = httpSession;
            this.authenticatorFactory = authenticatorFactory;
            this.savedSession = savedSession;
            this.requireSavedSession = requireSavedSession;
            this.errorObserver = errorObserver;
        }

        /// <summary>
        /// Gets an IHttpClientSession and ServerPortalConnection info to authenticated and create from.
        /// </summary>
        /// <param name="cancellationToken">CancellationToken to abort; will pass along to the HttpClientSessions the 
        ///                                 operations are given if any; interactive UI coordinators must be compatible with this token.</param>
        /// <returns>A task that when resolved will yield an IHttpClientSession to use and ServerPortalConnectionInfo that describes
        ///          a server, site and authentication information, to use.</returns>
        public async Task<Tuple<IHttpClientSession, ServerPortalConnectionInfo>> GetConnection(CancellationToken cancellationToken)
        {
            Tuple<IHttpClientSession, ServerPortalConnectionInfo> completeAuth;

            while (true)
            {
                // Checked at the top of each pass, so a user who cancels between retries leaves
                // the loop instead of being shown the server picker again.
                cancellationToken.ThrowIfCancellationRequested();
                // Read on every pass; once a saved session exists, it is returned at once without
                // asking the user.
                var savedServerInfo = savedSession.GetSavedSession();

                // 0, We have a saved session, lets try using it.
                if (savedServerInfo != null)
                {
                    return Tuple.Create(httpSession as IHttpClientSession, savedServerInfo);
                }
                // We had a saved session we wanted to try using, but authentication failed.
                // Since we are not going to ask the user for credentials, return.
                else if (requireSavedSession)
                {
                    // With requireSavedSession, a missing saved session ends the flow instead of
                    // falling through to the interactive steps.
                    throw new OperationCanceledException("Required saved session was not found.");
                }

                try
                {
                    // 1. if authentication is needed:
                    // 1.1. Get a ServerUri: pick server step requiring user interaction
                    var getServerInfo = ShowConnectionStep(cancellationToken);
                    var serverInfo = await getServerInfo.ConfigureAwait(false);

                    // 1.2 From the ServerUri, create an authenticator future that when evaluated, will result in a LoginResult with zero or more questions that need answering.
                    var future = AuthenticateConnection(serverInfo, cancellationToken);

                    // 1.4 That future gets evaluated, and if the result isn't completely specified, we ask a question and rebuild a future passing in that answer.
                    completeAuth = await future.ConfigureAwait(false);
                }
                catch (AuthenticationCanceledException)
                {
                    // If auth is cancelled, go back to the start state
                    Log.Debug(nameof(AuthenticationController), "Got an AuthenticationCancelled Exception!");
                    // Retries from the start, which checks the saved session again before
                    // prompting for a server.
                    continue;
                }
                catch (ClientException clientException)
                {
                    // If loading from the server failed, pass the error to the user and pop back up to server selection
                    Task.Run(async () =>
                    {
                        await Task.Delay(500);
                        Log.Debug(this, $"########### pushing error to errorObserver");
                        errorObserver.OnError(clientException);
                    });
                    Log.Debug(nameof(AuthenticationController), "Got an exception authenticating, let user retry: {0}", clientException);
                    continue;
                }
                // Reached only after a successful authentication, so completeAuth is always
                // assigned when the loop exits.
                break;
            }

            return completeAuth;
        }

        private async Task<ServerPortalConnectionInfo> ShowConnectionStep(CancellationToken cancellationToken)
        {
            // The subscriber of PickServerMessage must complete this source; until then, only the
            // cancellation token ends the wait.
            TaskCompletionSource<ServerPortalConnectionInfo> source = new TaskCompletionSource<ServerPortalConnectionInfo>();
            var message = new PickServerMessage(httpSession, source);
            MessageManager.Singleton.Publish(message);
            // The wait goes through an observable so the token can end it even though the source
            // itself has no cancellation.
            return await source.Task.ToObservable().ToTask(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Executes authentication state machine transitions to get to a complete, authenticated state, or errors in the attempt.
        /// Effectively "follows" an authentication future to it's conclusion.
        /// </summary>
        /// <param name="serverInfo">The ServerUri, IHttpClientAuthenticator to execute, and IHttpClientSession to execute webrequests over.</param>
        /// <param name="cancellationToken">A CancellationToken, we expect that the serverInfo and IHttpClientSession's are both compatible with this token. This
        ///                                 method will also abort out if this token is canceled.</param>
        /// <returns>A task that when resolved, yields a tuple containing a complete IHttpClientSession and ServerPortalConnectionInfo that has had a login state (savedSession)
        ///          assigned.</returns>
        public async Task<Tuple<IHttpClientSession, ServerPortalConnectionInfo>> AuthenticateConnection(ServerPortalConnectionInfo serverInfo, CancellationToken cancellationToken)
        {
            try
            {
                // 1.2 From the ServerUri, create an authenticator future that when evaluated, will result in a LoginResult with zero or more questions that need answering.
                var future = authenticatorFactory.CreateAuthenticator(serverInfo.EffectiveServerUri, serverInfo.AuthInfo).Authenticate(cancellationToken, serverInfo.Site?.Identifier);
                // 1.4 That future gets evaluated, and if the result isn't completely specified, we ask a question and rebuild a future passing in that answer.
                var loginResult = await future.ConfigureAwait(false);

                // Check to see if we were logged in but we don't know owner name or site name or FQDN
                // This can happen if the login occurred via impersonaion settings
                if (loginResult.User != null &&
                    loginResult.User.Username.Equals(String.Empty) &&
                    loginResult.User.DisplayName.Equals(String.Empty))
                {
                    loginResult.User.Username = serverInfo.User.UserName;
                    loginResult.User.DisplayName = serverInfo.User.DisplayName;
                    loginResult.User.Id = serverInfo.User.Id;
                    loginResult.User.UserImageUrl = serverInfo.User.UserImageUrl;
                }

                serverInfo = AddLoginResult(serverInfo, loginResult);

                // Identifies analytics by the username, which may have been filled from serverInfo
                // just above.
                if (loginResult.User != null)
                    Analytics.Instance.Identify(loginResult.User.Username);

                return Tuple.Create(httpSession as IHttpClientSession, serverInfo);
            }
            catch (TaskCanceledException taskCancelled)
            {
                // Intentionally create exception data here for the task canceled to give it some hints to clear cookies at callsites
                if (serverInfo != null)
                {
                    // Stored as a Uri under ServerInfoToClear so callers can clear credentials for
                    // this server; the exception is rethrown unchanged otherwise.
                    taskCancelled.Data[ServerInfoToClear] = (Uri)serverInfo.ServerUri;
                }
                throw;
            }
        }

        /// <summary>
        /// Returns serverInfo unchanged when the login result has no user; otherwise builds new
        /// info keeping the original ServerUri and AuthInfo.
        /// </summary>
        private static ServerPortalConnectionInfo AddLoginResult(ServerPortalConnectionInfo serverInfo, LoginResult loginResult)
        {
            var user = loginResult.User;

            if (user != null)
            {
                Log.Debug(nameof(AuthenticationController), "Authenticated {0} to {1}", user.DisplayName, serverInfo.ServerUri.ServerDisplayName);

                // sometimes the server sends us forwards as part of info about logged in, and future swaps off the ServerUri, pick up the
                // latest possible ServerUri when present.
                var effectiveServerUri = loginResult.Authorization?.Server ?? serverInfo.EffectiveServerUri;
                var authUser = new AuthenticatedUser(user.DisplayName, user.Username, user.Id, user.UserImageUrl);
                // The site comes from the user's namespace and display name, not from
                // serverInfo.Site.
                Site site = new Site(user.SiteNameSpace, user.SiteDisplayName);
                var siteList = loginResult.SiteList;
                // For online servers the site list from the login result is dropped, so the new
                // info carries a null site list.
                if (serverInfo.ServerUri.IsOnline)
                {
                    siteList = null;
                }
                serverInfo = new ServerPortalConnectionInfo(serverInfo.AuthInfo, serverInfo.ServerUri, effectiveServerUri, authUser, site, siteList);
            }

            return serverInfo;
        }
    }
}
