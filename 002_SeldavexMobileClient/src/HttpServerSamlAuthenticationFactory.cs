/*
 * Builds an HttpServerSamlAuthentication for a server. It works out the SAML login URL from the
 * auth info and wraps the shared HTTP session in per-site client sessions.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
    public sealed class HttpServerSamlAuthenticationFactory : IServerSamlAuthenticationFactory
    {
        private readonly IHttpClientSession httpSession;

        public HttpServerSamlAuthenticationFactory(IHttpClientSession httpSession)
        {
            if (httpSession == null)
            {
                throw new ArgumentNullException("httpSession");
            }

            this.httpSession = httpSession;
        }

        public IServerSamlAuthentication CreateServerSamlAuthentication(
            ServerUri serverUri, AuthInfo authInfo, string siteIdentifier = null
        )
        {
            var requestFormatterFactory = RequestFormatterFactoryHelper.CreateRequestFormatterFactory(
                serverUri, authInfo
            );

            // When the auth info carries a site SAML URL, that URL replaces the server's login
            // URL.
            string loginUrl = authInfo.ServerMethods.LoginUrl.Url;
            bool useSiteSaml = (authInfo.SiteSamlAuthentication != null && authInfo.SiteSamlAuthentication.SiteSamlUrl != null);
            if (useSiteSaml)
            {
                loginUrl = authInfo.SiteSamlAuthentication.SiteSamlUrl.Url;
            }

            // The login URL is resolved against the server URI, so a relative path lands on that
            // server.
            var authenticationUrl = new UriBuilder(new Uri((Uri)serverUri, loginUrl));
            authenticationUrl.AppendQuery("format=xml");
            // target_site is added only for plain SAML. For example, siteIdentifier "s1" with no
            // site SAML URL gives format=xml followed by target_site for s1; with a site SAML URL,
            // only format=xml is present.
            if (siteIdentifier != null && (useSiteSaml == false))
            {
                authenticationUrl.AppendNameValuePairToQuery("target_site", siteIdentifier);
            }

            return new HttpServerSamlAuthentication(
                authenticationUrl.Uri,
                site => new ClientSession(httpSession, requestFormatterFactory(site))
            );
        }
    }
}
