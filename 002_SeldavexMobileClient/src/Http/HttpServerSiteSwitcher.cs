/*
 * Switches the active site of a server connection and returns connection info that carries the
 * user as seen on the new site. It sends a switch-site request through a per-site client session.
 * On an authentication failure it reauthenticates once and retries. When the connection fails or
 * the endpoint is not found, it falls back to a user id saved earlier for that site. If no updated
 * user comes out, the original connection info is returned as it is.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client.Http
{
    public sealed class HttpServerSiteSwitcher : IServerSiteSwitcher
    {
        public HttpServerSiteSwitcher(Func<string, IClientSession> createClientSession, Func<CancellationToken, Task> reauthDelegate, Func<string, string> getSavedSiteUserDelegate)
        {
            if (createClientSession == null)
                throw new ArgumentNullException(nameof(createClientSession));

            if (reauthDelegate == null) 
                throw new ArgumentNullException(nameof(reauthDelegate));

            if (getSavedSiteUserDelegate == null) 
                throw new ArgumentNullException(nameof(getSavedSiteUserDelegate));

            this.createClientSession = createClientSession;
            reauthenticate = reauthDelegate;
            getSavedSiteUserId = getSavedSiteUserDelegate;
        }

        public async Task<ServerPortalConnectionInfo> SwitchSite(ServerPortalConnectionInfo serverPortalConnectionInfo, CancellationToken cancellationToken)
        {
            if (serverPortalConnectionInfo == null) throw new ArgumentNullException(nameof(serverPortalConnectionInfo));

            var siteIdentifier = serverPortalConnectionInfo.Site.Identifier;
            AuthenticatedUser updatedUser = null;
            try
            {
                updatedUser = await SendSwitchSiteMessage(siteIdentifier, cancellationToken).ConfigureAwait(false);
            }
            catch (AuthenticationFailureException)
            {
                // There is only one retry: an AuthenticationFailureException from the second send
                // reaches the caller.
                await reauthenticate(cancellationToken).ConfigureAwait(false);
                updatedUser = await SendSwitchSiteMessage(siteIdentifier, cancellationToken).ConfigureAwait(false);
            }
            catch (ClientConnectionAlreadyEstablishedException)
            {
                // do nothing, we're connecting to the same site
            }
            catch (ClientConnectionFailedException)
            {
                // Offline fallback. It keeps the current user's display name, user name and image
                // but swaps in the id saved for the target site. It throws
                // ClientException(SwitchSiteFailed) when no id was saved.
                updatedUser = UpdateUserWithCachedSiteInfo(serverPortalConnectionInfo.User, siteIdentifier);
            }
            catch (ClientEndpointNotFoundException)
            {
                updatedUser = UpdateUserWithCachedSiteInfo(serverPortalConnectionInfo.User, siteIdentifier);
            }

            // updatedUser stays null when the connection was already on that site or the reply was
            // not a LoginResult.
            return updatedUser == null ? serverPortalConnectionInfo : serverPortalConnectionInfo.UpdateUser(updatedUser);
        }

        private async Task<AuthenticatedUser> SendSwitchSiteMessage(string siteIdentifier, CancellationToken cancellationToken)
        {
            var session = createClientSession(siteIdentifier);
            // The reply is requested as object because only a LoginResult carries a user; any
            // other reply gives null.
            var result = await session.SendRequest<object>(SwitchSiteMessage.Singleton, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            AuthenticatedUser updatedUser = null;
            if (result != null && result is LoginResult)
            {
                var loginResult = (LoginResult)result;
                var user = loginResult.User;
                updatedUser = new AuthenticatedUser(user.DisplayName, user.Username, user.Id, user.UserImageUrl);
            }
            return updatedUser;
        }

        private AuthenticatedUser UpdateUserWithCachedSiteInfo(AuthenticatedUser user, string siteIdentifier)
        {
            var savedSiteUserId = getSavedSiteUserId(siteIdentifier);

            // Both null and empty saved ids count as missing.
            if (string.IsNullOrEmpty(savedSiteUserId))
            {
                throw new ClientException(ClientErrorCode.SwitchSiteFailed);
            }

            return new AuthenticatedUser(user.DisplayName, user.UserName, savedSiteUserId, user.UserImageUrl);
        }

        private readonly Func<string, IClientSession> createClientSession;
        private readonly Func<CancellationToken, Task> reauthenticate;
        private readonly Func<string, string> getSavedSiteUserId;
    }
}
