using System;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
	/// <summary>
	/// Encapsulates retrieving a SAML authentication URL and logging in.
	/// </summary>
	public interface IServerSamlAuthentication
	{
		/// <summary>
		/// Provides the SAML pre-authenication URL
		/// </summary>
		Uri SamlPreAuthenticationUrl { get; }

		/// <summary>
		/// Authenticates using a SAML authentication URL.
		/// </summary>
		/// <param name="siteIdentifier">The site to use, if not the default.</param>
		/// <param name="authenticationUrl">The authentication URL.</param>
		/// <param name="cancellationToken"> The token used to cancel the request.</param>
		Task<LoginResult> SamlLogin(string siteIdentifier, Uri authenticationUrl, CancellationToken cancellationToken);
		/// <summary>
		/// Switches the SAML-authenticated session to the given site.
		/// </summary>
		Task<LoginResult> SwitchSite(string siteIdentifier, CancellationToken cancellationToken);
	}
}
