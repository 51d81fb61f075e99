using System;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.ViewModel
{
    public sealed partial class AppHttpSession
    {
        /// <summary>
        /// Builds the session of an authenticated connection: the server portal (re-authenticating
        /// through the given delegate, activated on the connection's site), the favorite status
        /// service and the repository, and sets up the app-wide factories and deep-link state for it.
        /// The connection is saved so that the next start opens it without a prompt. Signing out logs
        /// out of the server and clears the saved session, the credentials, the caches and the app-wide
        /// state; selecting a site switches to it and hands the new connection to switchSiteAction.
        /// </summary>
        private async Task<ISessionViewModel> CreateSessionViewModel(IHttpClientSession httpClientSession,
                                                                     ServerPortalConnectionInfo serverInfo,
                                                                     ISlimSavedSession savedSession,
                                                                     IImageFactory imageFactory,
                                                                     IServerMetadataRepositoryFactory repositoryFactory,
                                                                     Func<ServerPortalConnectionInfo, CancellationToken, Task> reauthenticate,
                                                                     IServerSiteSwitcherFactory siteSwitcherFactory,
                                                                     Action<ServerPortalConnectionInfo> switchSiteAction,
                                                                     IAuthenticatorSlimFactory authenticationFactory)
        {
            var siteIdentifier = serverInfo.Site?.Identifier;
            // Caches and enrollment data are kept per server host, as the test shims do.
            var serverId = serverInfo.ServerUri.Host;

            initializeSessionCancellationToken();

            var portalFactory = new AuthenticatedServerPortalFactory(new HttpServerPortalFactory(httpClientSession, serverInfo, imageFactory), serverInfo, reauthenticate);
            var serverPortal = new ActivatedServerPortal(portalFactory.CreateServerPortal(siteIdentifier));
            var favoriteStatusService = new FavoriteStatusService(serverPortal);

            AppState.Initialize(serverId, siteIdentifier);
            CommentsCacheManager.Initialize();
            InteractiveViewFavoriteManagerFactory.Singleton.Initialize(serverPortal, favoriteStatusService);
            CommentsViewModelFactory.Singleton.Initialize(serverPortal);
            SheetCommandHandlerFactory.Init(serverInfo.AuthInfo.Version.MobileApiVersion);

            var repository = await repositoryFactory.Create(serverPortal, httpClientSession, serverId, new ServerInfo(serverInfo.EffectiveServerUri, siteIdentifier), favoriteStatusService).ConfigureAwait(false);

            var capabilities = interactiveViewCapabilitiesFactory.Create(serverInfo.AuthInfo, serverInfo.User);
            DeepLinkingDependency.Instance = new DeepLinkingDependency(capabilities, serverPortal.DeepLinkReauthenticate, serverInfo.ServerUri, siteIdentifier);

            savedSession.SaveSession(serverInfo);
            if (siteIdentifier != null && serverInfo.User != null)
            {
                // Lets a later offline site switch find the user of this site.
                savedSitesInfo.SaveUserIdToSavedSitesInfo(siteIdentifier, serverInfo.User.Id);
            }

            var siteSwitcher = siteSwitcherFactory.CreateSiteSwitcher(serverInfo.EffectiveServerUri, serverInfo.AuthInfo,
                                                                      cancellationToken => reauthenticate(serverInfo, cancellationToken),
                                                                      ReadUserIdFromSavedSitesInfo);
            Func<Site, Task> selectSite = async site =>
            {
                var switchedInfo = await siteSwitcher.SwitchSite(serverInfo.ChangeSite(site), CancellationToken.None).ConfigureAwait(false);
                switchSiteAction(switchedInfo);
            };

            Func<Task> signOut = async () =>
            {
                try
                {
                    await serverPortal.Logout(CancellationToken.None).ConfigureAwait(false);
                }
                catch (ClientException exception)
                {
                    // Signing out still ends the session locally when the server cannot be reached.
                    Log.Warn(this, "Exception logging out of server {0}: {1}", serverInfo.ServerUri, exception);
                }

                savedSession.ClearSession();
                await clearCredentialsForServer(serverInfo.ServerUri).ConfigureAwait(false);
                await clearCacheAndBackgroundTasks().ConfigureAwait(false);
                clearCachedWebViewAction();

                DeepLinkingDependency.Instance = null;
                InteractiveViewFavoriteManagerFactory.Singleton.Reset();
                CommentsViewModelFactory.Singleton.Reset();
                AppState.Reset();
                CommentsCacheManager.Reset();
            };

            return new SlimSessionViewModel(serverInfo, repository, capabilities, signOut, selectSite);
        }
    }
}
