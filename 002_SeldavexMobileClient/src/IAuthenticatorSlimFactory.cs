/*
 * Builds a slim authenticator for one server from its authentication info.
 */
using Seldavex.Mobile.Client.Http;

namespace Seldavex.Mobile.Client
{
	public interface IAuthenticatorSlimFactory
	{
		IAuthenticatorSlim CreateAuthenticator(ServerUri serverUri, AuthInfo authInfo);
	}
}
