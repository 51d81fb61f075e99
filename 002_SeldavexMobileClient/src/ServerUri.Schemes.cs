using System;
using System.Collections.Generic;
using System.Linq;

namespace Seldavex.Mobile.Client
{
    public sealed partial class ServerUri
    {
        /// Initializer: the root of the server that the uri names, with the scheme chosen by
        /// useSecureConnection; a port that is not the default one is kept.
        public ServerUri(Uri uri, bool useSecureConnection) {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));

            this.uri = new UriBuilder(useSecureConnection ? HttpsScheme : HttpScheme, uri.Host, uri.IsDefaultPort ? -1 : uri.Port).Uri;
        }

        /// The host name of the server.
        public string Host => uri.Host;

        /// As TryParse above; a uriString without a scheme gets the first of the inferred schemes
        /// (https when none is given).
        public static bool TryParse(string uriString, IEnumerable<ServerScheme> inferredSchemes, out ServerUri serverUri, out bool isInferred) {
            var inferSecureConnection = inferredSchemes.DefaultIfEmpty(ServerScheme.Https).First() == ServerScheme.Https;
            return TryParse(uriString, inferSecureConnection, out serverUri, out isInferred);
        }
    }
}
