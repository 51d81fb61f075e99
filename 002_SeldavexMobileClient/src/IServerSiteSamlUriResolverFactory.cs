/*
 * Creates a resolver of a user's site SAML URI for one server.
 */
using Seldavex.Mobile.Client.Http;

namespace Seldavex.Mobile.Client
{
	public interface IServerSiteSamlUriResolverFactory
	{
		IServerSiteSamlUriResolver CreateSiteSamlUriResolver(ServerUri serverUri, AuthInfo authInfo);
	}
}
