using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive.Subjects;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Resources;
using Seldavex.Mobile.Domain;
using System.Runtime.CompilerServices;

namespace Seldavex.Mobile.ViewModel
{
    /// <summary>
    /// A new style SessionViewModel with locally managed Authentication and Server Metadata viewmodels.
    /// </summary>
    public sealed partial class AppHttpSession : IAppSession
    {
        /// <summary>
        /// Delegate to allow viewmodels to tell their parent session to change to a new SessionViewModel.
        /// </summary>
        private event Action<Tuple<IHttpClientSession, ServerPortalConnectionInfo>> NewSessions;

        private readonly AuthenticationController authenticationController;
        private readonly Func<IHttpClientSession, ServerPortalConnectionInfo, Task<ISessionViewModel>> createSessionViewModel;
        private readonly Action initializeSessionCancellationToken;
        private readonly Action clearCachedWebViewAction;
        private readonly Func<ServerUri, Task> clearCredentialsForServer;
        private readonly Func<Task> clearCacheAndBackgroundTasks;
        private readonly IInteractiveViewCapabilitiesFactory interactiveViewCapabilitiesFactory;
        private ISavedSitesInfo savedSitesInfo;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="httpSession">The HttpClientSession we will represent.</param>
        /// <param name="savedSession">The SavedSession object.</param>
        /// <param name="savedSitesInfo">The SavedSitesInfo object.</param>
        /// <param name="authenticationFactory">The factory object that function will use to create SlimAuthenticator objects.</param>
        /// <param name="siteSwitcherFactory">Factory object that creates SlimSiteSwitcher objects.</param>
        /// <param name="imageFactory">Factory object that creates platform-specific image objects.</param>
        /// <param name="repositoryFactory">The factory object that creates repository instances.</param>
        /// <param name="initializeSessionCancellationToken">Delegate to initialize the CancellationToken during session initialize; only called while pre-viewmodel during authentication dialogs.</param>
        /// <param name="clearCachedWebViewAction">Delegate to clear the auth webview privately held by the app coordinator.</param>
        /// <param name="requireSavedSession">If true, only use a saved session.</param>
        public AppHttpSession(IHttpClientSession httpSession,
                              ISlimSavedSession savedSession,
                              ISavedSitesInfo savedSitesInfo,
                              IAuthenticatorSlimFactory authenticationFactory,
                              IServerSiteSwitcherFactory siteSwitcherFactory,
                              IImageFactory imageFactory,
                              IServerMetadataRepositoryFactory repositoryFactory,
                              Action initializeSessionCancellationToken,
                              Func<ServerUri, Task> clearCredentialsDelegate,
                              Func<Task> clearCacheAndBackgroundTasks,
                              Action clearCachedWebViewAction,
                              bool requireSavedSession,
                              IInteractiveViewCapabilitiesFactory interactiveViewCapabilitiesFactory,
                              IAuthenticationErrorObserver errorObserver)
        {
            if (httpSession == null)
            {
                throw new ArgumentNullException(nameof(httpSession));
            }

            if (savedSession == null)
            {
                throw new ArgumentNullException(nameof(savedSession));
            }

            if (savedSitesInfo == null)
            {
                throw new ArgumentNullException(nameof(savedSitesInfo));
            }

            if (authenticationFactory == null)
            {
                throw new ArgumentNullException(nameof(authenticationFactory));
            }

            if (siteSwitcherFactory == null)
            {
                throw new ArgumentNullException(nameof(siteSwitcherFactory));
            }

            if(imageFactory == null)
            {
                throw new ArgumentNullException(nameof(imageFactory));
            }

            if (repositoryFactory == null)
            {
                throw new ArgumentNullException(nameof(repositoryFactory));
            }

            if (initializeSessionCancellationToken == null)
            {
                throw new ArgumentNullException(nameof(initializeSessionCancellationToken));
            }

            if (clearCredentialsDelegate == null)
            {
                throw new ArgumentNullException(nameof(clearCredentialsDelegate));
            }

            if (clearCacheAndBackgroundTasks == null)
            {
                throw new ArgumentNullException(nameof(clearCacheAndBackgroundTasks));
            }

            if (clearCachedWebViewAction == null)
            {
                throw new ArgumentNullException(nameof(clearCachedWebViewAction));
            }

            if (interactiveViewCapabilitiesFactory == null)
            {
                throw new ArgumentNullException(nameof(interactiveViewCapabilitiesFactory));
            }

            if (errorObserver == null)
            {
                throw new ArgumentNullException(nameof(errorObserver));
            }

            // The controller gets the same httpSession as this session, so connections it returns
            // and site switches raised below all carry one client session.
            authenticationController = new AuthenticationController(httpSession, authenticationFactory, savedSession, requireSavedSession, errorObserver);

            // A site switch reuses the current httpSession and only swaps connection info; raising
            // NewSessions turns it into a new session viewmodel through the reauthentication
            // stream in Start.
            Action<ServerPortalConnectionInfo> switchSiteAction = connectionInfo =>
            {
                NewSessions?.Invoke(Tuple.Create(httpSession, connectionInfo));
            };
            // The factory closes over the constructor arguments so later connections, including
            // those from reauthentication and site switches, build viewmodels with the same
            // dependencies.
            createSessionViewModel = (httpClientSession, serverInfo) =>
                CreateSessionViewModel(httpClientSession, serverInfo, savedSession, imageFactory, repositoryFactory,
                                       Reauthenticate, siteSwitcherFactory, switchSiteAction, authenticationFactory);
            this.initializeSessionCancellationToken = initializeSessionCancellationToken;
            clearCredentialsForServer = clearCredentialsDelegate;
            this.clearCacheAndBackgroundTasks = clearCacheAndBackgroundTasks;
            this.clearCachedWebViewAction = clearCachedWebViewAction;
            this.interactiveViewCapabilitiesFactory = interactiveViewCapabilitiesFactory;
            this.savedSitesInfo = savedSitesInfo;
        }

        /// <summary>
        /// Emits one session viewmodel for the first authenticated connection, then one more each
        /// time NewSessions fires. Subscription starts the authentication flow; disposing the
        /// subscription cancels the token passed to GetConnection.
        /// </summary>
        public IObservable<ISessionViewModel> Start()
        {
            var observable =
                // First we go get potentially multiple user decisions we may have to make to get to an HttpClientSession and ServerInfo 
                // that we can create session viewmodels from
                Observable.FromAsync(GetConnection)
                          // Then, we pour that back into a stream of ISessionViewModel like our Stream<Tuple<it>> commands are expecting
                          .SelectMany(connectionInfo => Observable.FromAsync(() => HandleCompletedAuthentication(connectionInfo))
                                                                  .Finally(PublishCompletedAuthentication));

            // FromEvent attaches a handler per subscriber; with no subscriber, the
            // null-conditional invokes of NewSessions do nothing.
            var reauthentication =
                // We also want to listen to the sites on that session we started from: an EventObservable for reauthentication
                // If we've logged in as a different user
                Observable.FromEvent<Tuple<IHttpClientSession, ServerPortalConnectionInfo>>
                              (h => NewSessions += h, h => NewSessions -= h)
                          // Then, again, we pour that back into a stream of ISessionViewModel like our Stream<Tuple<it>> commands are expecting
                          .SelectMany(HandleCompletedAuthentication);

            // Concat subscribes to NewSessions only after the first stream completes, so a user
            // change or site switch raised before the first viewmodel is created is not seen.
            return observable.Concat(reauthentication);
        }

        /// <summary>
        /// Given a cancellationToken, walks through authentication steps while making sure that all contexts
        /// where our httpSession is sent to using that cancellationToken has the same token.
        /// </summary>
        /// <param name="cancellationToken">The token that should cancel the authentication process</param>
        /// <returns>A task that will eventually resolve to an IHttpClientSession and a complete ServerInfo for
        ///          subsequent creation of a session view model and authentication of the session.
        /// </returns>
        private async Task<Tuple<IHttpClientSession, ServerPortalConnectionInfo>> GetConnection(CancellationToken cancellationToken)
        {
            try
            {
                return await authenticationController.GetConnection(cancellationToken);
            }
            catch (TaskCanceledException ex)
            {
                // We need to clear the serverInfo (if it has it) if it got us here by way of user cancel
                if (ex.Data.Contains("serverInfo"))
                {
                    // The key is the AuthenticationController.ServerInfoToClear constant, set only
                    // when AuthenticateConnection is cancelled with known server info, so
                    // credentials saved for that server are cleared before the cancellation
                    // propagates.
                    var serverInfo = (Uri)ex.Data["serverInfo"];
                    await clearCredentialsForServer((ServerUri)serverInfo);
                }
                // Rethrowing keeps the cancellation visible to the Rx stream, so Start ends with
                // an error rather than yielding a session.
                throw;
            }
        }

        /// <summary>
        /// Passed to each session viewmodel as its reauthenticate delegate. The same user keeps the
        /// existing session; a different user raises NewSessions so a fresh session viewmodel is
        /// created.
        /// </summary>
        private async Task Reauthenticate(ServerPortalConnectionInfo authenticationServerInfo, CancellationToken cancellationToken)
        {
            // Kept as a string because it is sent as the analytics property value; it stays
            // "False" unless the user id changed.
            string userChanged = "False";
            try
            {
                var completeAuth = await authenticationController.AuthenticateConnection(authenticationServerInfo, cancellationToken).ConfigureAwait(false);
                var newUser = completeAuth.Item2.User;
                var currentUser = authenticationServerInfo.User;

                // If we are reauthenticating as a different user on the same server, we need to create a new session viewmodel.
                var differentUser = currentUser.Id != newUser.Id;
                // Users are compared by Id only, so a changed display name or image with the same
                // Id does not create a new session.
                if (differentUser)
                {
                    userChanged = "True";
                    MessageManager.Singleton.Publish(new NewUserMessage(newUser, authenticationServerInfo.ServerUri, authenticationServerInfo.EffectiveServerUri));
                    NewSessions?.Invoke(completeAuth);
                }
            }
            catch (OperationCanceledException)
            {
                // Only cancellation is reported as a failed reauthentication; other exceptions
                // propagate without this message.
                MessageManager.Singleton.Publish(ReauthenticationFailedMessage.Singleton);
                throw;
            }
            finally
            {
                // Runs on success, cancellation and failure alike, so listeners waiting for
                // authentication always get the completed message.
                PublishCompletedAuthentication();
            }

            // Reached only when authentication did not throw, so failed attempts are never
            // tracked.
            Analytics.Instance.Track(Marker.AccountChange, "ChangeUser", userChanged);
        }

        private static void PublishCompletedAuthentication()
        {
            MessageManager.Singleton.Publish(AuthenticationCompletedMessage.Singleton);
        }

        private async Task<ISessionViewModel> HandleCompletedAuthentication(Tuple<IHttpClientSession, ServerPortalConnectionInfo> connectionInfo)
        {
            // Item1 is the client session and Item2 the connection info, in the order the
            // controller builds the tuple.
            return await createSessionViewModel(connectionInfo.Item1, connectionInfo.Item2).ConfigureAwait(false);
        }

        private string ReadUserIdFromSavedSitesInfo(string siteIdentifier)
        {
            return savedSitesInfo.ReadUserIdFromSavedSitesInfo(siteIdentifier);
        }
    }
}
