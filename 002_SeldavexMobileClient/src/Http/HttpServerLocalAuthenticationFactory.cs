/*
 * Builds HttpServerLocalAuthentication instances that share one HTTP session.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Seldavex.Mobile.Client.Http
{
    public sealed class HttpServerLocalAuthenticationFactory : IServerLocalAuthenticationFactory
    {
        public HttpServerLocalAuthenticationFactory(IHttpClientSession httpSession)
        {
            if (httpSession == null)
                throw new ArgumentNullException(nameof(httpSession));

            this.httpSession = httpSession;
        }

        public IServerLocalAuthentication CreateServerLocalAuthentication(ServerUri serverUri, AuthInfo authInfo)
        {
            var formatterFactory = RequestFormatterFactoryHelper.CreateRequestFormatterFactory(serverUri, authInfo);
            // Each time the lambda runs, it pairs the shared HTTP session with a new formatter for
            // the given site identifier, so the sessions differ only in their target site.
            return new HttpServerLocalAuthentication(siteIdentifier => new ClientSession(httpSession, formatterFactory(siteIdentifier)));
        }

        private readonly IHttpClientSession httpSession;
    }
}
