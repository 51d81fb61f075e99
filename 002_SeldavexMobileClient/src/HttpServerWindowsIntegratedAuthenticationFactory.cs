/*
 * Builds Windows-integrated authenticators for a server. All of them share one HTTP session and
 * use a request formatter chosen per site.
 */
using System;

using Seldavex.Mobile.Client.Http;

namespace Seldavex.Mobile.Client
{
	public class HttpServerWindowsIntegratedAuthenticationFactory : IServerWindowsIntegratedAuthenticationFactory
	{
		readonly IHttpClientSession httpSession;

		public HttpServerWindowsIntegratedAuthenticationFactory (IHttpClientSession httpSession)
		{
			if (httpSession == null) {
				throw new ArgumentNullException (nameof (httpSession));
			}

			this.httpSession = httpSession;
		}

		public IServerWindowsIntegratedAuthentication CreateAuthentication (ServerUri serverUri, AuthInfo authInfo)
		{
			var formatterFactory = RequestFormatterFactoryHelper.CreateRequestFormatterFactory (serverUri, authInfo);
			// The lambda gets the site identifier passed to Login. Each Login call therefore
			// builds a new ClientSession on the shared HTTP session, with a formatter for that
			// site.
			return new HttpServerWindowsIntegratedAuthentication (s => new ClientSession (httpSession, formatterFactory (s)));
		}
	}
}
