/*
 * Resolves a username to a site name and a SAML login URI, for site-level SAML sign-in. The
 * factory binds a server and its auth info into a resolver whose delegate makes a fresh client
 * session for each call. GetSiteSamlSiteIdAndUri sends two requests in order: first the
 * unauthenticated server settings, for the SAML entity id, then the user's site SAML login info.
 * It returns null when SAML is not configured or the user is not found. Otherwise it builds a
 * /vizportal/api/saml URI from both replies and pairs it with the site name.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Client.Http.VizPortal;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
	public class HttpSiteSamlUriResolverFactory : IServerSiteSamlUriResolverFactory
	{
		readonly IHttpClientSession httpSession;

		public HttpSiteSamlUriResolverFactory (IHttpClientSession httpSession)
		{
			if (httpSession == null) {
				throw new ArgumentNullException (nameof (httpSession));
			}

			this.httpSession = httpSession;
		}

		public IServerSiteSamlUriResolver CreateSiteSamlUriResolver (ServerUri serverUri, AuthInfo authInfo)
		{
			var formatterFactory = RequestFormatterFactoryHelper.CreateRequestFormatterFactory (serverUri, authInfo);
			return new HttpSiteSamlUriResolver (serverUri, () => {
				// Each resolver call gets a new session whose formatter is built with an empty
				// site identifier.
				return new ClientSession (this.httpSession, formatterFactory (string.Empty));
			});
		}
	}

	/// <summary>
	/// This class resolves the site saml url and also the site specific saml url
	/// </summary>
	public class HttpSiteSamlUriResolver : IServerSiteSamlUriResolver
	{
		readonly ServerUri serverUri;
		readonly Func<IClientSession> createClientSession;
		
		public HttpSiteSamlUriResolver (ServerUri serverUri, Func<IClientSession> createClientSession)
		{
			if (serverUri == null) {
				throw new ArgumentNullException (nameof (serverUri));
			}
			if (createClientSession == null) {
				throw new ArgumentNullException (nameof (createClientSession));
			}

			this.serverUri = serverUri;
			this.createClientSession = createClientSession;
		}

		public async Task<Tuple<string, Uri>> GetSiteSamlSiteIdAndUri (string username, CancellationToken cancellationToken)
		{
			if (username == null) {
				throw new ArgumentNullException (nameof (username));
			}

			Log.Debug ("HttpSiteSamlUriResolver", "Getting site saml info for {0} in {1}", username, this.serverUri);

			var clientSession = createClientSession ();
			// The session is disposed only if it implements IDisposable; otherwise the as cast
			// yields null, which using accepts.
			using (clientSession as IDisposable) {
			
			// StorageServerSettings.SamlServiceEntityId
			var serverRequestMessage = new ServerSettingsRequestMessage (serverUri);
			// A null entity id ends the method before the second request is ever sent.
			var samlServiceEntityIdUri = await clientSession.SendRequest<Uri> (serverRequestMessage, cancellationToken).ConfigureAwait (false);

			// SAML isn't configured, so it's OK that this user doesn't exist
			if (samlServiceEntityIdUri == null) {
				return null;
			}

			// This check sits between the two requests, so a cancellation after the first reply
			// skips the user lookup.
			cancellationToken.ThrowIfCancellationRequested ();

			var sitesNamespaceRequestMessage = new SiteSamlLoginInfoRequestMessage (serverUri, username);
			SiteSamlLoginInfo siteSamlLoginInfo;
			try {
				siteSamlLoginInfo = await clientSession.SendRequest<SiteSamlLoginInfo> (sitesNamespaceRequestMessage, cancellationToken).ConfigureAwait (false);
			} catch (ClientException cle) {
				// Only a ClientException wrapping a VizPortalException with SystemUserNotFound
				// becomes null. Any other failure is rethrown to the caller.
				if (cle.InnerException is VizPortalException && ((VizPortalException)cle.InnerException).Code == ClientErrorCode.SystemUserNotFound) {
					// The user wasn't found, but SAML is enabled on this server
					return null;
				} 
				throw;
			}

			// The site-level fields are required to build the query, so any null here yields null
			// rather than a partial URI.
			if (siteSamlLoginInfo == null  ||
				siteSamlLoginInfo.AuthSettings == null ||
				siteSamlLoginInfo.SiteLuid == null ||
				siteSamlLoginInfo.UrlNamespace == null ||
				siteSamlLoginInfo.SiteName == null) {
				// Any null means the user wasn't found
				return null;
			}
			cancellationToken.ThrowIfCancellationRequested ();

			// A default UriBuilder starts with scheme http and host localhost, so only the path
			// and query carry values from the server's replies.
			var uriBuilder = new UriBuilder ();
			uriBuilder.Path = "/vizportal/api/saml";
			uriBuilder.AppendQuery ("sendPodInfo=false");
			uriBuilder.AppendNameValuePairToQuery ("authSetting", siteSamlLoginInfo.AuthSettings);
			uriBuilder.AppendNameValuePairToQuery ("embedded", siteSamlLoginInfo.EmbeddedAuth ? "true" : "false");
			// The SAML entity id from the first request is added as an absolute URI.
			uriBuilder.AppendNameValuePairToQuery ("idp", samlServiceEntityIdUri.AbsoluteUri);
			uriBuilder.AppendNameValuePairToQuery ("siteLuid", siteSamlLoginInfo.SiteLuid);
			uriBuilder.AppendNameValuePairToQuery ("target_site", siteSamlLoginInfo.UrlNamespace);
		
			// Return the whole URI even if we only use the AbsolutePath and Query
			// The other pieces may be important later.
			return new Tuple<string, Uri> (siteSamlLoginInfo.SiteName, uriBuilder.Uri);
			}
		}
	}
}
