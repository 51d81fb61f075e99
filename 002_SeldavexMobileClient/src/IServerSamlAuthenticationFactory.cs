/*
 * Creates SAML authentication for a server and auth info, optionally bound to one site.
 */
using Seldavex.Mobile.Client.Http;

namespace Seldavex.Mobile.Client
{
    public interface IServerSamlAuthenticationFactory
    {
        IServerSamlAuthentication CreateServerSamlAuthentication(ServerUri serverUri, AuthInfo authInfo, string siteIdentifier = null);
    }
}
