/*
 * Exposes token storage inspection as a test hook named TestTokenStorage. Action parses the
 * message into an action, reads optional serverName and useSecureConnection arguments and
 * dispatches to the public methods. The server comes from the arguments or, when absent, from the
 * saved session's effective server URI; the client identifier joins the device identifier from a
 * fresh token storage to a primary or background suffix. Token reads block on the asynchronous
 * storage call and always use the background client.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile.Test.Shims
{
    public class SlimTestTokenStorage : IShim
    {
        /// <summary>
        /// Suffixes that tell the two client identifiers apart, as in abc/primary and
        /// abc/background.
        /// </summary>
        static readonly string Primary = "primary";
        static readonly string Background = "background";

        public enum TestTokenStorageActions
        {
            GetServerInfo,
            GetRefreshToken,
            TokenRecordExists,
            ClearAllClientTokens,
            RemoveTokens
        };

        /// <summary>
        /// Pairs a server URI with the client identifier that token lookups are keyed by.
        /// </summary>
        public struct ServerClient
        {
            public ServerUri ServerUri;
            public string ClientIdentifier;
        };

        private ITokenStorage tokenStorage;
        private ISlimSavedSession savedSession;

        public SlimTestTokenStorage(ITokenStorage tokenStorage, ISlimSavedSession savedSession)
        {
            this.tokenStorage = tokenStorage;
            this.savedSession = savedSession;
        }

        public string Id => "TestTokenStorage";

        public string Action(string message, Dictionary<string, string> args)
        {
            // Parsing ignores case, so getserverinfo selects GetServerInfo; an unknown name throws
            // ArgumentException, while a numeric string such as 9 parses to an undefined value and
            // reaches the default branch.
            var action = (TestTokenStorageActions)Enum.Parse(typeof(TestTokenStorageActions), message, true);
            var serverNameKey = "serverName";
            var secureKey = "useSecureConnection";
            var serverName = args.ContainsKey(serverNameKey) ? args[serverNameKey] : null;
            // A missing useSecureConnection means false; a value bool.Parse rejects, such as yes,
            // throws FormatException.
            var useSecure = args.ContainsKey(secureKey) ? args[secureKey] : "false";
            var useSecureConnection = bool.Parse(useSecure);

            switch (action)
            {
                case TestTokenStorageActions.GetServerInfo:
                    message = GetServerInfo();
                    break;
                case TestTokenStorageActions.GetRefreshToken:
                    message = GetRefreshToken(serverName, useSecureConnection);
                    break;
                case TestTokenStorageActions.TokenRecordExists:
                    message = TokenRecordExists(serverName, useSecureConnection).ToString();
                    break;
                case TestTokenStorageActions.ClearAllClientTokens:
                    ClearAllClientTokens();
                    break;
                case TestTokenStorageActions.RemoveTokens:
                    RemoveTokens(serverName, useSecureConnection);
                    break;
                default:
                    throw new ArgumentException("Invalid action received");
            }
            // The clear and remove actions leave message unchanged, so the caller gets back the
            // action name it sent.
            return message;
        }

        private IOAuthClient CreateAuthenticationClient()
        {
            var httpMessageHandlerFactory = tokenStorage.CreatePlatformHttpMessageHandlerFactory();
            var clientSessionBuilder= new HttpClientSessionFactory(httpMessageHandlerFactory);
            return new OAuthHttpClient(clientSessionBuilder.CreateClientSession());
        }

        /// <summary>
        /// A null serverName falls back to the saved session's effective server URI and throws
        /// InvalidOperationException when there is no session store or no saved session; otherwise
        /// the URI is built from the name and the secure flag.
        /// </summary>
        private ServerUri GetServerUri(string serverName, bool useSecureConnection = false)
        {
            if (serverName == null)
            {
                if (savedSession != null)
                {
                    var currentSession = savedSession.GetSavedSession();
                    if (currentSession != null)
                        return currentSession.EffectiveServerUri;
                }
                throw new InvalidOperationException("No server uri passed and no saved session.");

            }
            return new ServerUri(serverName, useSecureConnection);
        }
        
        /// <summary>
        /// For device identifier abc and isBackground true the result is abc/background; a new
        /// token storage is created on each call just to read the identifier.
        /// </summary>
        private string GetClientIdentifier(bool isBackground)
        {
            var deviceIdentifier = tokenStorage.CreateTokenStorage().DeviceIdentifer;
            var clientId = isBackground ? Background : Primary;
            return string.Format("{0}/{1}", deviceIdentifier, clientId);
        }

        private ServerClient GetServerAndClientInfo(bool isBackground, string serverName, bool useSecureConnection)
        {
            // Both fields are assigned below before return, which C# requires because ret is never
            // constructed.
            ServerClient ret;

            // default is to find the server from the currently active server
            ret.ServerUri = GetServerUri(serverName, useSecureConnection);
            ret.ClientIdentifier = GetClientIdentifier(isBackground);

            return ret;
        }

        /// <summary>
        /// Requires a saved session, since no server name is passed, and looks up info by that
        /// session's host and the background client identifier.
        /// </summary>
        public string GetServerInfo()
        {
            var serverUri = (Uri)GetServerUri(null);
            var serverName = serverUri.Host;
            var clientIdentifier = GetClientIdentifier(true);
            return tokenStorage.GetServerInfo(serverName, clientIdentifier);
        }

        /// <summary>
        /// Reads the token stored for the background client on the resolved server; callers treat a
        /// null result as no record.
        /// </summary>
        private async Task<OAuthTokenInfo> GetToken(string serverName, bool useSecureConnection)
        {
            var serverClientInfo = GetServerAndClientInfo(true, serverName, useSecureConnection);
            var extraConfirmationTokenStorage = tokenStorage.CreateTokenStorage();
            var actualTokenInfo = await extraConfirmationTokenStorage.GetToken(serverClientInfo.ServerUri, serverClientInfo.ClientIdentifier, CancellationToken.None);

            return actualTokenInfo;
        }

        public string GetRefreshToken(string serverName, bool useSecureConnection)
        {
            // Blocks on the lookup; when no token is found the reply is the string None instead of
            // a token.
            var actualTokenInfo = GetToken(serverName, useSecureConnection).Result;
            var refreshToken = actualTokenInfo != null ? actualTokenInfo.RefreshToken : "None";
            return refreshToken;
        }

        public bool TokenRecordExists(string serverName, bool useSecureConnection = false)
        {
            var actualTokenInfo = GetToken(serverName, useSecureConnection).Result;
            return (actualTokenInfo != null);
        }

        public void ClearClientTokens(bool isBackground)
        {
            tokenStorage.ClearClientTokens(GetClientIdentifier(isBackground));
        }

        /// <summary>
        /// Clears tokens for the background and then the primary client identifier.
        /// </summary>
        public void ClearAllClientTokens()
        {
            ClearClientTokens(true);
            ClearClientTokens(false);
        }

        /// <summary>
        /// The server is resolved first, so a missing server and session throws before any client
        /// or storage is created; the purge runs only when the storage factory returns an instance.
        /// </summary>
        public void RemoveTokens(string serverName, bool useSecureConnection)
        {
            var serverUri = GetServerUri(serverName, useSecureConnection);
            var authClient = CreateAuthenticationClient();
            var tokenStorage = this.tokenStorage.CreateTokenStorage();
            if (tokenStorage != null)
                OAuthTokenPurger.RemoveTokens(serverUri, authClient, tokenStorage, CancellationToken.None);
        }
    }
}
