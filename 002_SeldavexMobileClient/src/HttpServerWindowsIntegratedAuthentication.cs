using System;
using System.Threading;
using System.Threading.Tasks;

using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
	public class HttpServerWindowsIntegratedAuthentication : IServerWindowsIntegratedAuthentication
	{
		readonly Func<string, IClientSession> createClientSession;

		public HttpServerWindowsIntegratedAuthentication (Func<string, IClientSession> createClientSession)
		{
			if (createClientSession == null) {
				throw new ArgumentNullException (nameof (createClientSession));
			}

			this.createClientSession = createClientSession;
		}

		/// <summary>
		/// With a site identifier the login URL gets target_site and the session is created for
		/// that site.
		/// </summary>
		public async Task<LoginResult> Login (string siteIdentifier, Uri authenticationUrl, CancellationToken cancellationToken)
		{
			// If we have a siteIdentifier, add it as an additional query parameter to ensure 
			// that after logging in, user is redirected to the right site.
			Uri loginUrl = authenticationUrl;
			if (siteIdentifier != null) {
				var uriBuilder = new UriBuilder (authenticationUrl);
				// The identifier is appended as is, with no encoding.
				uriBuilder.AppendQuery ("target_site=" + siteIdentifier);
				loginUrl = uriBuilder.Uri;
			}

			var requestMessage = new WindowsIntegratedLoginRequestMessage (loginUrl);

			// Uses a new client session for every login.
			var loginResult = await createClientSession (siteIdentifier).SendRequest<LoginResult> (requestMessage, cancellationToken);

			return loginResult;
		}
	}
}
