/*
 * Declares factories for OAuth token storage and the platform HTTP handler factory, plus calls to
 * clear tokens and read server info for a client identifier.
 */
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;

namespace Seldavex.Mobile.Test.Shims
{
    public interface ITokenStorage
    {
        IOAuthTokenStorage CreateTokenStorage();

        IHttpMessageHandlerFactory CreatePlatformHttpMessageHandlerFactory();
        void ClearClientTokens(string clientIdentifier);
        string GetServerInfo(string server, string clientIdentifier);
    }
}
