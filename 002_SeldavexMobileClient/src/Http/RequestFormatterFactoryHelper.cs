/*
 * Checks the server URI and auth info once, then returns a function that builds a request
 * formatter for any site on that server.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;

namespace Seldavex.Mobile.Client.Http
{
    public static class RequestFormatterFactoryHelper
    {
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        public static Func<string, IRequestMessageVisitor<RequestMessageResponseReaderPair>> CreateRequestFormatterFactory(ServerUri serverUri, AuthInfo authInfo, Seldavex.Mobile.Core.IImageFactory imageFactory = null)
        {
            if (serverUri == null)
                throw new ArgumentNullException(nameof(serverUri));
            if (authInfo == null)
                throw new ArgumentNullException(nameof(authInfo));
            // Without an image factory, NullImageFactory.Instance is used.
            if (imageFactory == null)
                imageFactory = Core.NullImageFactory.Instance;

            // Each call of the returned function makes a new VizPortalRequestFormatter for
            // ServerInfo(serverUri, siteIdentifier), and a null site identifier is passed on as it
            // is.
            return (siteIdentifier =>
            {
                return new Http.VizPortal.VizPortalRequestFormatter(new ServerInfo(serverUri, siteIdentifier), imageFactory);
            });
        }
    }
}
