/*
 * Creates HttpServerSiteSwitcher instances bound to one shared HTTP session, with per-site
 * formatters built from the server URI and auth info.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client.Http
{
    public sealed class HttpServerSiteSwitcherFactory : IServerSiteSwitcherFactory
    {
        public HttpServerSiteSwitcherFactory(IHttpClientSession httpSession)
        {
            if (httpSession == null)
                throw new ArgumentNullException(nameof(httpSession));

            this.httpSession = httpSession;
        }

        public IServerSiteSwitcher CreateSiteSwitcher(ServerUri serverUri, AuthInfo authInfo, Func<CancellationToken, Task> reauthDelegate, Func<string, string> getSavedSiteUserDelegate)
        {
            // The delegates are checked before the formatter factory is built, so a missing
            // delegate fails first.
            if (reauthDelegate == null) 
                throw new ArgumentNullException(nameof(reauthDelegate));

            if (getSavedSiteUserDelegate == null) 
                throw new ArgumentNullException(nameof(getSavedSiteUserDelegate));

            var formatterFactory = RequestFormatterFactoryHelper.CreateRequestFormatterFactory(serverUri, authInfo);
            // Each site identifier the switcher asks for gets a new ClientSession over the shared
            // HTTP session and a formatter for that site.
            return new HttpServerSiteSwitcher(siteIdentifier => new ClientSession(httpSession, formatterFactory(siteIdentifier)), reauthDelegate, getSavedSiteUserDelegate);
        }

        private readonly IHttpClientSession httpSession;
    }
}
