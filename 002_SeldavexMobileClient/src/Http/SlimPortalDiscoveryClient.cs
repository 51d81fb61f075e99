/*
 * Fetches a server's sign-in information by delegating to PortalDiscoveryClient with this client's
 * fixed API version, then pairs the result with the server uri it came from.
 */
namespace Seldavex.Mobile.Client.Http {
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Discovers a server's sign-in information through /manual/auth.
    /// </summary>
    public sealed class SlimPortalDiscoveryClient : IPortalDiscoveryClient {
        /// <summary>
        /// The newest mobile API version this client knows (see MobileApiVersion).
        /// </summary>
        private const string ClientApiVersion = "2.40";

        private readonly PortalDiscoveryClient discoveryClient;

        public SlimPortalDiscoveryClient(IHttpClientSession httpSession) {
            this.discoveryClient = new PortalDiscoveryClient(httpSession);
        }

        public async Task<ServerPortalConnectionInfo> GetConnectionInfo(ServerUri serverUri, CancellationToken cancellationToken = default(CancellationToken)) {
            // Checked up front so a null uri fails before any request is made.
            if (serverUri == null) {
                throw new ArgumentNullException(nameof(serverUri));
            }

            // ConfigureAwait(false) lets the continuation run on any thread, since nothing here
            // needs the caller's context.
            var authInfo = await this.discoveryClient.GetAuthInfo(serverUri, ClientApiVersion, cancellationToken).ConfigureAwait(false);
            return new ServerPortalConnectionInfo(authInfo, serverUri);
        }
    }
}
