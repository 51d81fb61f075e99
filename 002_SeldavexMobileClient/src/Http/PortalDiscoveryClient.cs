/*
 * Fetches a server's authentication information with a GET on /manual/auth, passing format,
 * API-version and mobile query parameters. The call goes through the shared IHttpClientSession, so
 * host rewriting and redirect handling apply to it. A non-success status throws, and a success
 * body is parsed as XML into AuthInfo. If parsing fails while web authentication is enabled, the
 * body is checked for an HTML page. In that case the caller gets an HtmlResponseException instead
 * of a generic parse error.
 */
namespace Seldavex.Mobile.Client.Http {
    using System;
    using System.Globalization;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;

    using Seldavex.Mobile.Client.Http;
    using Seldavex.Mobile.Core;

    public sealed class PortalDiscoveryClient {
        public const string AuthInfoRelativeUri = "/manual/auth";
        private static readonly int MaxCharToSearch = 1000;      // The total number of characters to search
        private static readonly string HtmlPatternToMatch = "<html";  // case insensitive pattern to search
        private readonly IHttpClientSession httpSession;

        public PortalDiscoveryClient(IHttpClientSession httpSession) {
            if (httpSession == null) {
                throw new ArgumentNullException("httpSession");
            }

            this.httpSession = httpSession;
        }

        /// <summary>
        /// Retrieves general information about a Seldavex server.
        /// </summary>
        /// <returns>A task for the <see cref="AuthInfo"/> object.</returns>
        public async Task<AuthInfo> GetAuthInfo(Uri serverUri, string clientApiVersion, CancellationToken cancellationToken) {
            var authInfoUriBuilder = new UriBuilder(serverUri);
            authInfoUriBuilder.AppendToPath(AuthInfoRelativeUri);
            authInfoUriBuilder.AppendQuery(string.Format("format=xml&api={0}&:mobile=true", clientApiVersion));
            var authInfoUri = authInfoUriBuilder.Uri;

            cancellationToken.ThrowIfCancellationRequested();
            using (var requestMessage = new HttpRequestMessage(HttpMethod.Get, authInfoUri)) {
                requestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));

                using (var responseMessage = await httpSession.SendRequest(requestMessage, cancellationToken)) {
                    cancellationToken.ThrowIfCancellationRequested();

                    // A 403 is raised as ClientConnectionFailedException and every other failure
                    // status as a plain ClientException. Both carry ServerUnexpectedError and put
                    // the numeric status in the message, e.g. 404 gives "HTTP status code 404".
                    if (!responseMessage.IsSuccessStatusCode) {
                        // Note: we should never receive 401 (Unauthorized) per the contract; 
                        // we must use 403 (Forbidden) to avoid being used as an authentication oracle by an attacker.
                        var errorMsg = string.Format(CultureInfo.InvariantCulture,
                            "Failed to retrieve Seldavex server information (HTTP status code {0}).",
                            (int)responseMessage.StatusCode);
                        if (responseMessage.StatusCode == HttpStatusCode.Forbidden) {
                            throw new ClientConnectionFailedException(errorMsg, ClientErrorCode.ServerUnexpectedError);
                        } else {
                            throw new ClientException(errorMsg, ClientErrorCode.ServerUnexpectedError);
                        }
                    }

                    // parseEx carries the XML error out of the using block, so the stream is
                    // disposed before the fallback reads the content again as a string.
                    InvalidObjectDataException parseEx;
                    using (var receiveStream = await responseMessage.Content.ReadAsStreamAsync()) {
                        try {
                            return AuthInfoXmlDeserializer.Deserialize(receiveStream);
                        } catch (InvalidObjectDataException ex) { parseEx = ex; }
                    }
                    if (FeatureFlags.WebAuthEnabled) {
                        try {
                            var content = await responseMessage.Content.ReadAsStringAsync();
                            // Caps the search at the body's length. For example, a 300-character
                            // body is searched in full, while a 5000-character body is searched
                            // only in its first 1000 characters. An empty body skips the search.
                            var lengthToSearch = content.Length < MaxCharToSearch ? content.Length : MaxCharToSearch;
                            if (!string.IsNullOrEmpty(content) &&
                                content.IndexOf(HtmlPatternToMatch, 0, lengthToSearch, StringComparison.OrdinalIgnoreCase) > -1) {
                                Analytics.Instance.Track(Marker.LifecycleEvent, "Action", "HtmlResponseDetected");
                                throw new Seldavex.Mobile.Core.HtmlResponseException(serverUri.AbsoluteUri);
                            }
                        } catch (Seldavex.Mobile.Core.HtmlResponseException ex) {
                            throw ex; // rethrow HtmlResponseException
                        } catch (Exception) {
                            // nop, fall through to original exception
                        }
                    }
                    // Reached after a parse failure when the flag is off or no HTML marker was
                    // found.
                    throw new ClientException("Failed to read response content from server.", parseEx, ClientErrorCode.ServerUnexpectedError);
                }
            }
        }
    }
}
