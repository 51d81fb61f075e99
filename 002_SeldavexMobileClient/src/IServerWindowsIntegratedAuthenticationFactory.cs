/*
 * Creates Windows integrated authentication for one server from its authentication info.
 */
using Seldavex.Mobile.Client.Http;

namespace Seldavex.Mobile.Client
{
    public interface IServerWindowsIntegratedAuthenticationFactory
    {
        IServerWindowsIntegratedAuthentication CreateAuthentication(ServerUri serverUri, AuthInfo authInfo);
    }
}
