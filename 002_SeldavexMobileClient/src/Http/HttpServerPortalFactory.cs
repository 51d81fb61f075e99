/*
 * Builds server portals for one server connection. The constructor checks its inputs, reads the
 * server's mobile API version once to fix a shared set of capability flags, prepares a factory
 * that makes a request formatter per site from the effective server URI, auth info and image
 * factory, and records the server type and product version in analytics. Each CreateServerPortal
 * call then gets a formatter for the given site identifier and wraps it with the shared HTTP
 * session in a new ClientSession. As a result, every portal from one factory shares one session
 * and one capabilities object but formats requests for its own site.
 */
using System;
using System.Collections.Generic;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client.Http
{
    public sealed class HttpServerPortalFactory : IServerPortalFactory
    {
        private readonly IHttpClientSession httpSession;
        private readonly IServerPortalCapabilities capabilities;
        private readonly Func<string, IRequestMessageVisitor<RequestMessageResponseReaderPair>> formatterFactory;

        public HttpServerPortalFactory(IHttpClientSession httpSession, ServerPortalConnectionInfo serverInfo, IImageFactory imageFactory)
        {
            if (httpSession == null)
            {
                throw new ArgumentNullException(nameof(httpSession));
            }
            if (serverInfo == null)
            {
                throw new ArgumentNullException(nameof(serverInfo));
            }
            if (imageFactory == null)
            {
                throw new ArgumentNullException(nameof(imageFactory));
            }

            this.httpSession = httpSession;
            var version = serverInfo.AuthInfo.Version.MobileApiVersion;
            capabilities = new ServerPortalCapabilities(
                supportsSheetImages: MobileApiVersion.SupportsSheetImages(version),
                supportsFilters: MobileApiVersion.SupportsFilters(version),
                supportsUnifiedApi: MobileApiVersion.SupportsUnifiedApi(version),
                supportsOfflineViz: MobileApiVersion.SupportsOfflineViz(version),
                supportsOfflineVizWithoutOverlay: MobileApiVersion.SupportsOfflineWithoutOverlay(version),
                supportsNestedProjects: MobileApiVersion.SupportsNestedProjects(version)
            );
            formatterFactory = RequestFormatterFactoryHelper.CreateRequestFormatterFactory(
                serverInfo.EffectiveServerUri,
                serverInfo.AuthInfo,
                imageFactory
            );

            // Any version that IsVizPortalServer does not accept is reported as WGServer.
            var serverType = (MobileApiVersion.IsVizPortalServer(version) ? "VizPortal" : "WGServer");
            Analytics.Instance.Track(Marker.ServerInfo, new Dictionary<string, string>
            {
                ["Type"] = serverType,
                ["Version"] = serverInfo.AuthInfo.Version.ProductVersion
            });
        }

        public IServerPortal CreateServerPortal(string siteIdentifier)
        {
            var formatter = formatterFactory(siteIdentifier);
            var clientSession = new ClientSession(httpSession, formatter);
            return new ServerPortal(clientSession, capabilities);
        }
    }
}
