/*
 * Builds the two GET requests for offline viz content, sends them through the shared HTTP session
 * and turns the replies into results. Both go through SendRequest, which passes only 200 replies,
 * turns 401 into AuthenticationFailureException and turns anything else into ClientException. The
 * document call also requires a numeric static asset version header and parses the optional asset
 * url list. It then hands the unread body stream to OfflineVizDocument.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Fetches offline viz documents and static assets over HTTP:
    /// GET {base}{sitePrefix}/vizql/offlineviz/{sheetId}?:pixelratio={scale}.0&amp;h={height}&amp;w={width}
    /// answers 200 with the document (HTML) as the body, the header X-Static-Asset-Version (a whole
    /// number) and the header X-Static-Asset-Urls (comma-separated server paths, may be empty);
    /// GET {base}{path} answers 200 with a zip of the static assets under that path. The web view's
    /// user agent, when given, is sent as the User-Agent of the document request.
    /// </summary>
    public sealed class OfflineVizDocumentHttpService : IOfflineVizDocumentService
    {
        private const string StaticAssetVersionHeader = "X-Static-Asset-Version";
        private const string StaticAssetUrlsHeader = "X-Static-Asset-Urls";

        private readonly IHttpClientSession httpClientSession;
        private readonly string userAgent;

        /// <summary>
        /// Only the session is required; a null user agent just leaves the header unset.
        /// </summary>
        public OfflineVizDocumentHttpService(IHttpClientSession httpClientSession, string userAgent)
        {
            if (httpClientSession == null)
                throw new ArgumentNullException(nameof(httpClientSession));

            this.httpClientSession = httpClientSession;
            this.userAgent = userAgent;
        }

        public async Task<OfflineVizDocument> GetOfflineVizDocument(ServerInfo serverInfo, ISheetItem sheetItem, int scaleFactor, int screenWidth, int screenHeight, CancellationToken cancellationToken)
        {
            var uriBuilder = new UriBuilder(serverInfo.BaseUri);
            uriBuilder.AppendToPath(serverInfo.SitePrefix ?? string.Empty);
            // The sheet id is escaped so characters such as spaces or slashes stay inside one path
            // segment, e.g. "a b" becomes "a%20b".
            uriBuilder.AppendToPath("/vizql/offlineviz/" + Uri.EscapeDataString(sheetItem.PrimarySheet.Id));
            // Invariant culture keeps the numbers plain; scale 2, height 800 and width 480 give
            // ":pixelratio=2.0&h=800&w=480".
            uriBuilder.AppendQuery(string.Format(CultureInfo.InvariantCulture, ":pixelratio={0}.0&h={1}&w={2}", scaleFactor, screenHeight, screenWidth));

            var request = new HttpRequestMessage(HttpMethod.Get, uriBuilder.Uri);
            if (this.userAgent != null)
                request.Headers.TryAddWithoutValidation("User-Agent", this.userAgent);

            var response = await SendRequest(request, cancellationToken).ConfigureAwait(false);
            IEnumerable<string> values;
            long version;
            // Only the first value of the version header is parsed; a missing or non-integer value
            // disposes the reply and fails as an invalid response.
            if (!response.Headers.TryGetValues(StaticAssetVersionHeader, out values) ||
                !long.TryParse(values.FirstOrDefault(), NumberStyles.Integer, CultureInfo.InvariantCulture, out version))
            {
                response.Dispose();
                throw new ClientException("The offline viz reply has no static asset version.", ClientErrorCode.ServerInvalidResponse);
            }
            // Values are split on commas, trimmed and emptied of blanks, so "/a.zip, ,/b.zip"
            // gives two paths; with no header the list is empty.
            var urls = response.Headers.TryGetValues(StaticAssetUrlsHeader, out values)
                ? values.SelectMany(value => value.Split(',')).Select(url => url.Trim()).Where(url => url.Length > 0).ToList()
                : new List<string>();

            // The response is not disposed here, because its content stream is returned to be read
            // later.
            return new OfflineVizDocument(await response.Content.ReadAsStreamAsync().ConfigureAwait(false), version, urls);
        }

        public async Task<Stream> GetServerStaticAssets(ServerInfo serverInfo, string path, CancellationToken cancellationToken)
        {
            var uriBuilder = new UriBuilder(serverInfo.BaseUri);
            uriBuilder.AppendToPath(path);
            var response = await SendRequest(new HttpRequestMessage(HttpMethod.Get, uriBuilder.Uri), cancellationToken).ConfigureAwait(false);
            // The zip body is returned as a stream without being read here.
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        private async Task<HttpResponseMessage> SendRequest(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = await this.httpClientSession.SendRequest(request, cancellationToken).ConfigureAwait(false);
            if (response.StatusCode == HttpStatusCode.OK)
                return response;

            // The reply is disposed before throwing; only its status code is read afterwards.
            response.Dispose();
            if (response.StatusCode == HttpStatusCode.Unauthorized)
                throw new AuthenticationFailureException();
            throw new ClientException(
                string.Format(CultureInfo.InvariantCulture, "Server request failed (HTTP response status code {0}).", (int)response.StatusCode),
                ClientErrorCode.ServerUnexpectedError);
        }
    }
}
