/*
 * Lets tests inspect and remove stored OAuth tokens. The server comes from a "serverName" argument
 * or, when that is absent, from the saved session. The client identifier is the storage's device
 * identifier joined with a "primary" or "background" profile. Token reads always use the
 * background identifier and block on the asynchronous lookup. Removal builds an OAuth client and
 * hands the server, client and storage to OAuthTokenPurger.
 */
using System.Threading.Tasks;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Seldavex.Mobile.Test.Shims
{
    public class TestTokenStorage : IShim
    {
        /// <summary>
        /// Profile suffixes that GetClientIdentifier appends to the device identifier.
        /// </summary>
        private static readonly string Primary = "primary";
        private static readonly string Background = "background";

        /// <summary>
        /// Enumeration for the supported actions of the shim.
        /// </summary>
        public enum TestTokenStorageActions
        {
            GetServerInfo,
            GetRefreshToken,
            TokenRecordExists,
            ClearAllClientTokens,
            RemoveTokens,
        }

        /// <summary>
        /// Pairs a resolved server with the client identifier used to look up its token.
        /// </summary>
        public struct ServerClient
        {
            public ServerUri ServerUri;
            public string ClientIdentifier;
        }

        private ITokenStorage tokenStorage;
        private Client.ISlimSavedSession savedSession;

        public TestTokenStorage(ITokenStorage tokenStorage, Client.ISlimSavedSession savedSession)
        {
            this.tokenStorage = tokenStorage;
            this.savedSession = savedSession;
        }

        public string Id
        {
            get { return "TestTokenStorage"; }
        }

        public string Action(string message, Dictionary<string, string> args)
        {
            var id = (TestTokenStorageActions)Enum.Parse(typeof(TestTokenStorageActions), message, true);


            const string ServerKey = "serverName";
            const string UseSecureConnectionKey = "useSecureConnection";

            // A missing serverName stays null, which makes later lookups fall back to the saved
            // session.
            string serverName = args.ContainsKey(ServerKey) ? args[ServerKey] : (string)null;
            // useSecureConnection defaults to "false". Boolean.Parse runs for every action, so a
            // value such as "yes" throws FormatException even for actions that ignore it, like
            // GetServerInfo.
            string secureString = args.ContainsKey(UseSecureConnectionKey) ? args[UseSecureConnectionKey] : "false";
            var useSecureConnection = Boolean.Parse(secureString);

            switch (id)
            {
                case TestTokenStorageActions.GetServerInfo:
                    message = GetServerInfo();
                    break;
                case TestTokenStorageActions.GetRefreshToken:
                    message = GetRefreshToken(serverName, useSecureConnection);
                    break;
                case TestTokenStorageActions.TokenRecordExists:
                    // The reply is "True" or "False" from bool.ToString.
                    message = TokenRecordExists(serverName, useSecureConnection).ToString();
                    break;
                case TestTokenStorageActions.ClearAllClientTokens:
                    // ClearAllClientTokens and RemoveTokens reply with the action name as
                    // received.
                    ClearAllClientTokens();
                    break;
                case TestTokenStorageActions.RemoveTokens:
                    RemoveTokens(serverName, useSecureConnection);
                    break;
                default:
                    throw new ArgumentException("Invalid action received");
            }
            return message;
        }
        IOAuthClient CreateAuthenticationClient()
        {
            // Builds a new OAuth client on a session from a newly created
            // HttpClientSessionFactory, using the platform message handlers from the token
            // storage. These sessions are not wrapped or registered by
            // TestHttpClientSessionFactory.
            var httpMessageHandlerFactory = tokenStorage.CreatePlatformHttpMessageHandlerFactory();
            var httpClientSessionFactory = new HttpClientSessionFactory(httpMessageHandlerFactory);
            return new OAuthHttpClient(httpClientSessionFactory.CreateClientSession());
        }

        ServerUri GetServerUri(string serverName, bool useSecureConnection = false)
        {
            // With no server name, the saved session's effective URI is used; with neither,
            // ArgumentNullException is thrown. A given name is combined with the secure flag into
            // a new ServerUri.
            if (serverName == null)
            {
                if (savedSession != null && savedSession.HasSavedSession())
                {
                    ServerPortalConnectionInfo conn = savedSession.GetSavedSession();
                    return conn.EffectiveServerUri;
                }

                throw new ArgumentNullException("No server uri passed and no saved session.");
            }
            return new ServerUri(serverName, useSecureConnection);
        }

        private string GetClientIdentifier(bool isBackground)
        {
            // A token storage is created on each call to read the device identifier. For device
            // "abc" and isBackground true, the result is "abc/background".
            string deviceId = tokenStorage.CreateTokenStorage().DeviceIdentifer;
            string profile = isBackground ? Background : Primary;
            return string.Format("{0}/{1}", deviceId, profile);
        }

        private ServerClient GetServerAndClientInfo(bool isBackground, string serverName, bool useSecureConnection)
        {
            var info = new ServerClient();
            info.ServerUri = GetServerUri(serverName, useSecureConnection);
            info.ClientIdentifier = GetClientIdentifier(isBackground);
            return info;
        }

        public string GetServerInfo()
        {
            // Always resolves the server from the saved session and always uses the background
            // identifier. It converts to Uri to read Host, and the lookup goes by host only.
            var serverUri = (Uri)GetServerUri(null);
            var host = serverUri.Host;
            var clientIdentifier = GetClientIdentifier(true);
            return tokenStorage.GetServerInfo(host, clientIdentifier);
        }

        private async Task<OAuthTokenInfo> GetToken(string serverName, bool useSecureConnection)
        {
            // Uses the background client identifier whatever the caller wants.
            var serverClientInfo = GetServerAndClientInfo(true, serverName, useSecureConnection);
            // This local takes the field's name, so the field is reached through
            // this.tokenStorage.
            var tokenStorage = this.tokenStorage.CreateTokenStorage();
            OAuthTokenInfo actualTokenInfo  = await tokenStorage.GetToken(serverClientInfo.ServerUri, serverClientInfo.ClientIdentifier, CancellationToken.None);
            return actualTokenInfo;
        }

        public string GetRefreshToken(string serverName, bool useSecureConnection)
        {
            // Blocks on the lookup. When no token is found, the reply is the literal "None".
            var actualTokenInfo = GetToken(serverName, useSecureConnection).Result;
            var refreshToken = actualTokenInfo != null ? actualTokenInfo.RefreshToken : "None";
            return refreshToken;
        }

        public bool TokenRecordExists(string serverName, bool useSecureConnection = false)
        {
            var tokenContent = GetToken(serverName, useSecureConnection).Result;
            // True whenever the lookup returns any token info.
            return tokenContent != null;
        }

        public void ClearClientTokens(bool isBackground)
        {
            tokenStorage.ClearClientTokens(GetClientIdentifier(isBackground));
        }

        public void ClearAllClientTokens()
        {
            // Clears background and then primary, building each identifier separately.
            ClearClientTokens(true);
            ClearClientTokens(false);
        }

        public void RemoveTokens(string serverName, bool useSecureConnection)
        {
            // The server URI is resolved first, so with no name and no saved session this throws
            // before any client or storage is created. The purge is skipped when
            // CreateTokenStorage returns null.
            var serverUri = GetServerUri(serverName, useSecureConnection);
            var authenticationClient = CreateAuthenticationClient();

            var tokenStorage = this.tokenStorage.CreateTokenStorage();
            if (tokenStorage != null)
            {
                OAuthTokenPurger.RemoveTokens(serverUri, authenticationClient, tokenStorage, CancellationToken.None);
            }
        }
    }
}
