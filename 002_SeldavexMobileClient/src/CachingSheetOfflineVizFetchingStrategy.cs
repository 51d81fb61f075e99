using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// A decorator on top of an <see cref="ISheetOfflineVizFetchingStrategy{IItem}"/> that keeps the
    /// fetched documents in the sheet viz cache and their static assets in the server static asset
    /// cache, so that the offline local web server can serve them.
    /// </summary>
    public sealed class CachingSheetOfflineVizFetchingStrategy : ISheetOfflineVizFetchingStrategy<ISheetItem>
    {
        private readonly ISheetOfflineVizFetchingStrategy<ISheetItem> fetchingStrategy;
        private readonly SheetVizCache sheetVizCache;
        private readonly ServerStaticAssetCache serverStaticAssetCache;
        private readonly IServerStaticAssetsMetaData serverStaticAssetsMetaData;

        public CachingSheetOfflineVizFetchingStrategy(ISheetOfflineVizFetchingStrategy<ISheetItem> fetchingStrategy, SheetVizCache sheetVizCache,
            ServerStaticAssetCache serverStaticAssetCache, IServerStaticAssetsMetaData serverStaticAssetsMetaData)
        {
            if (fetchingStrategy == null)
                throw new ArgumentNullException(nameof(fetchingStrategy));
            if (sheetVizCache == null)
                throw new ArgumentNullException(nameof(sheetVizCache));
            if (serverStaticAssetCache == null)
                throw new ArgumentNullException(nameof(serverStaticAssetCache));
            if (serverStaticAssetsMetaData == null)
                throw new ArgumentNullException(nameof(serverStaticAssetsMetaData));

            this.fetchingStrategy = fetchingStrategy;
            this.sheetVizCache = sheetVizCache;
            this.serverStaticAssetCache = serverStaticAssetCache;
            this.serverStaticAssetsMetaData = serverStaticAssetsMetaData;
        }

        /// <summary>
        /// The newest cached document is used while it is younger than maxAge and its assets are
        /// cached; otherwise the document is fetched, stored with any assets not yet cached, and
        /// older versions of it are removed. A failed fetch falls back to a cached document.
        /// </summary>
        public async Task<OfflineVizDocument> GetOfflineVizDocument(ISheetItem item, TimeSpan maxAge, CancellationToken cancellationToken)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            var sheetId = item.PrimarySheet?.Id;
            if (sheetId == null)
                return null;

            var cached = GetCachedDocument(sheetId);
            if (cached != null && DateTime.UtcNow - cached.File.GetLastWriteTimeUtc() < maxAge)
                return await OpenDocument(cached, cancellationToken).ConfigureAwait(false);

            try
            {
                using (var document = await this.fetchingStrategy.GetOfflineVizDocument(item, maxAge, cancellationToken).ConfigureAwait(false))
                {
                    if (document == null)
                        return null;

                    await SaveStaticAssets(document, cancellationToken).ConfigureAwait(false);
                    await this.sheetVizCache.SaveVizDocument(sheetId, document.StaticAssetVersion, document.Content, cancellationToken).ConfigureAwait(false);
                    foreach (var older in this.sheetVizCache.GetVizDocuments(sheetId).Where(d => d.Version != document.StaticAssetVersion).ToList())
                    {
                        await this.sheetVizCache.DeleteVizDocumentVersion(sheetId, older.Version, cancellationToken).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception e) when (cached != null && (e is ClientException || e is IOException))
            {
                Log.Error(this, "Failed to fetch offline viz of sheet {0}, the cached one is kept: {1}", sheetId, e);
            }

            cached = GetCachedDocument(sheetId);
            return cached == null ? null : await OpenDocument(cached, cancellationToken).ConfigureAwait(false);
        }

        public Task<Stream> GetServerStaticAssets(string path, long serverStaticAssetVersion, CancellationToken cancellationToken)
        {
            return this.fetchingStrategy.GetServerStaticAssets(path, serverStaticAssetVersion, cancellationToken);
        }

        private VizDocument GetCachedDocument(string sheetId)
        {
            return this.sheetVizCache.GetVizDocuments(sheetId).FirstOrDefault(d => this.serverStaticAssetCache.VersionExists(d.Version));
        }

        private async Task<OfflineVizDocument> OpenDocument(VizDocument vizDocument, CancellationToken cancellationToken)
        {
            var stream = await vizDocument.File.OpenStream(OpenOption.ReadOnly, cancellationToken).ConfigureAwait(false);
            return new OfflineVizDocument(stream, vizDocument.Version, this.serverStaticAssetsMetaData.GetUrls(vizDocument.Version).ToList());
        }

        /// <summary>
        /// Each asset path arrives as a zip that is unpacked under the same path in the version's
        /// folder; the metadata records which paths are already there.
        /// </summary>
        private async Task SaveStaticAssets(OfflineVizDocument document, CancellationToken cancellationToken)
        {
            var version = document.StaticAssetVersion;
            foreach (var url in document.ServerStaticAssetUrls)
            {
                this.serverStaticAssetsMetaData.Add(version, url);
                if (this.serverStaticAssetsMetaData.Get(version, url))
                    continue;

                using (var zippedAssets = await this.fetchingStrategy.GetServerStaticAssets(url, version, cancellationToken).ConfigureAwait(false))
                {
                    await this.serverStaticAssetCache.SaveAssets(version, url.TrimStart('/'), zippedAssets, cancellationToken).ConfigureAwait(false);
                }
                this.serverStaticAssetsMetaData.Update(version, url, true);
            }
            await this.serverStaticAssetsMetaData.SaveChanges().ConfigureAwait(false);
        }
    }
}
