using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Fetches offline viz documents from the server, rendered for this device's scale and screen.
    /// </summary>
    public sealed class HttpSheetOfflineVizFetchingStrategy : ISheetOfflineVizFetchingStrategy<ISheetItem>
    {
        private readonly ServerInfo serverInfo;
        private readonly IOfflineVizDocumentService offlineVizDocumentService;
        private readonly int scaleFactor;
        private readonly int width;
        private readonly int height;

        public HttpSheetOfflineVizFetchingStrategy(ServerInfo serverInfo, IOfflineVizDocumentService offlineVizDocumentService, int scaleFactor, int width, int height)
        {
            if (serverInfo == null)
                throw new ArgumentNullException(nameof(serverInfo));
            if (offlineVizDocumentService == null)
                throw new ArgumentNullException(nameof(offlineVizDocumentService));

            this.serverInfo = serverInfo;
            this.offlineVizDocumentService = offlineVizDocumentService;
            this.scaleFactor = scaleFactor;
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// An item with no primary sheet has no document (null). The server always renders anew, so
        /// maxAge is not used here.
        /// </summary>
        public Task<OfflineVizDocument> GetOfflineVizDocument(ISheetItem item, TimeSpan maxAge, CancellationToken cancellationToken)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));
            if (item.PrimarySheet == null)
                return Task.FromResult<OfflineVizDocument>(null);

            return this.offlineVizDocumentService.GetOfflineVizDocument(this.serverInfo, item, this.scaleFactor, this.width, this.height, cancellationToken);
        }

        /// <summary>
        /// The server always answers with its current assets, which cover older versions too.
        /// </summary>
        public Task<Stream> GetServerStaticAssets(string path, long serverStaticAssetVersion, CancellationToken cancellationToken)
        {
            return this.offlineVizDocumentService.GetServerStaticAssets(this.serverInfo, path, cancellationToken);
        }
    }
}
