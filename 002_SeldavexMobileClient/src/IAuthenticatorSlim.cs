using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
	/// <summary>
	/// NOT a Rx observable! The interface name contains Slim only to show similarity with IAuthenticator.
	/// Performs authentication using cached credentials. If the authentication fails with cached credentials,
	/// either due to technical issues or server rejecting the username/password, returns a failed status result.
	/// In neither case does SlimAuthenticator ask for any input, it is up to the caller to fall back to the full
	/// IAuthenticator which has input capability.
	/// </summary>
	public interface IAuthenticatorSlim
	{
		/// <summary>
		/// May return a cached AuthenticatedUser if it exists, subject to freshness. Or, if given a specific
		/// server URI, may return any cached user regardless of freshness. Otherwise it will make a fresh call to the
		/// server, showing the login page. If credentials are cached but there is no cached user, it will login with those.
		/// (For hygiene, if the login fails the transaction, it will unset the cached credentials.)
		/// </summary>
		Task<LoginResult> Authenticate(CancellationToken cancellationToken, string siteIdentifier = null);
	}
}
