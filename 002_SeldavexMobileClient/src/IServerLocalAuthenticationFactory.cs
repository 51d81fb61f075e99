/*
 * Creates the local username and password authentication for one server and its auth info.
 */
using Seldavex.Mobile.Client.Http;

namespace Seldavex.Mobile.Client
{
    public interface IServerLocalAuthenticationFactory
    {
        IServerLocalAuthentication CreateServerLocalAuthentication(ServerUri serverUri, AuthInfo authInfo);
    }
}
