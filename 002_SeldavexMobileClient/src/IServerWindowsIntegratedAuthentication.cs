using System;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
	/// <summary>
	/// Login through Windows integrated authentication, such as Kerberos.
	/// </summary>
	public interface IServerWindowsIntegratedAuthentication
	{
		/// <summary>
		/// Authenticates using a URL.
		/// </summary>
		/// <param name="siteIdentifier">The site to use, if not the default.</param>
		/// <param name="authenticationUrl">The authentication URL.</param>
		/// <param name="cancellationToken">The 'cancellation token' to use to cancel this request if needed.</param>
		Task<LoginResult> Login(string siteIdentifier, Uri authenticationUrl, CancellationToken cancellationToken);
	}
}
