/*
 * Lays out and creates a per-server, per-site cache folder tree under a root path and builds the
 * caches and offline fetcher that use it. All paths come from GetCachePath, which nests the server
 * and an optional site under the "cache" folder. Folders are created through
 * FileSystem.RootFolder, while existence checks, moves and deletes go through the injected
 * delegates. CreateSheetOfflineVizFetcher wires the sheet viz and static asset caches into both
 * the HTTP fetching strategy and the local web server, so both see the same cached files.
 * ClearCache removes the whole tree by renaming it aside before deleting it.
 */
using System;
using System.IO;
using System.Reactive.Linq;
using System.Threading.Tasks;

using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;
 using System.Reactive.Subjects;
 using System.Threading;

namespace Seldavex.Mobile
{
    public class SheetImageCacheHelper
    {
        readonly IOfflineLocalWebServer offlineLocalWebServer;
        readonly IImageFactory imageFactory;
        /// <summary>
        /// Used only as the pixel limits of the sheet image cache, cast to int there.
        /// </summary>
        readonly double maxWidth, maxHeight;
        /// <summary>
        /// The user agent only reaches the HTTP service when the server supports offline viz
        /// without overlay.
        /// </summary>
        readonly string webViewUserAgent, rootCachePath;

        /// <summary>
        /// Existence checks, moves and deletes go through these injected delegates and not through
        /// FileSystem.RootFolder.
        /// </summary>
        readonly Func<string, bool> directoryExists;
        readonly Action<string, string> moveDirectory;
        readonly Action<string, bool> deleteDirectory;

        /// <summary>
        /// A single factory per helper, so every SheetImageCache built here reports updates through
        /// observers taken from it by server and site.
        /// </summary>
        public SheetImageChangeNotificationFactory SheetImageCacheUpdatedFactory { get; } =
            new SheetImageChangeNotificationFactory();

        public SheetImageCacheHelper(
            ImageMetrics imageMetrics,
            IImageFactory imageFactory,
            IOfflineLocalWebServer offlineLocalWebServer,
            double maxWidth,
            double maxHeight,
            string webViewUserAgent,
            string rootCachePath,
            Func<string, bool> directoryExists,
            Action<string, string> moveDirectory,
            Action<string, bool> deleteDirectory,
            bool cachingEnabled)
        {
            // Only these two arguments are checked for null; the others are stored as given.
            if (imageMetrics == null)
                throw new ArgumentNullException(nameof(imageMetrics));
            if (webViewUserAgent == null)
                throw new ArgumentNullException(nameof(webViewUserAgent));

            ImageMetricsForDevice = imageMetrics;

            this.imageFactory = imageFactory;
            this.offlineLocalWebServer = offlineLocalWebServer;
            this.maxWidth = maxWidth;
            this.maxHeight = maxHeight;
            this.webViewUserAgent = webViewUserAgent;
            this.rootCachePath = rootCachePath;
            this.directoryExists = directoryExists;
            this.moveDirectory = moveDirectory;
            this.deleteDirectory = deleteDirectory;

            CachingEnabled = cachingEnabled;
        }

        public bool CachingEnabled { get; private set; }

        /// <summary>
        /// With root "/data" this is "/data/cache", the folder ClearCache removes with every server
        /// under it.
        /// </summary>
        public string CacheRootPath
        {
            get
            {
                return Path.Combine(rootCachePath, "cache");
            }
        }

        public ImageMetrics ImageMetricsForDevice { get; }

        public IPersistentSheetItemStorage CreatePersistentSheetImageStorage(string server, string site)
        {
            var favoriteSheetItemsCachePath = GetFavoriteSheetItemsCachePath(server, site);
            // IfNeeded is applied to the favourites folder here and to the other cache
            // folders below; the files rely on it to get the folder itself.
            return new PersistentSheetItemStorage(FileSystem.RootFolder.GetFolder(favoriteSheetItemsCachePath, CreateOption.IfNeeded), "favorites", "childSheets", "favorites");
        }

        public SheetImageCache CreateSheetImageCache(string server, string site, Func<CacheFreshness, TimeSpan> toTimeSpan)
        {
            var sheetImageCachePath = GetSheetImageCachePath(server, site);
            var sheetImagethumbnailCachePath = GetSheetImageThumbnailCachePath(server, site);
            // The checked casts truncate the fraction and throw OverflowException when the limits
            // don't fit in an int.
            return new SheetImageCache(imageFactory, sheetImageCachePath, sheetImagethumbnailCachePath, checked((int)maxWidth), checked((int)maxHeight), SheetImageCacheUpdatedFactory.GetObserver(server, site), toTimeSpan);
        }

        public async Task ClearCache()
        {
            var cachePath = CacheRootPath;
            // A missing cache folder is not an error; nothing happens.
            if (directoryExists(cachePath))
                await SafeDeleteDirectory(cachePath);
        }

        public string GetCachePath(string server, string site = null)
        {
            if (server == null)
                throw new ArgumentNullException(nameof(server));

            // With root "/data", server "srv" and site "s1" the result is "/data/cache/srv/s1", or
            // "/data/cache/srv" when site is null.
            var normalizedServer = site == null ? server : Path.Combine(server, site);
            return Path.Combine(CacheRootPath, normalizedServer);
        }

        public string GetSheetImageCachePath(string server, string site)
        {
            var path = GetCachePath(server, site);
            return Path.Combine(path, "sheetimages");
        }

        public string GetSheetImageThumbnailCachePath(string server, string site)
        {
            var path = GetCachePath(server, site);
            return Path.Combine(path, "sheetimages-thumb");
        }

        public string GetFavoriteSheetItemsCachePath(string server, string site)
        {
            var path = GetCachePath(server, site);
            return Path.Combine(path, "favorites");
        }

        public void CreateSheetImageCacheDirectories(string server, string site)
        {
            var path = GetSheetImageCachePath(server, site);
            // The returned folders are discarded; these calls only make sure the folders exist.
            FileSystem.RootFolder.GetFolder(path, CreateOption.IfNeeded);

            var path2 = GetSheetImageThumbnailCachePath(server, site);
            FileSystem.RootFolder.GetFolder(path2, CreateOption.IfNeeded);
        }

        public async Task<SheetOfflineVizFetcher> CreateSheetOfflineVizFetcher(IServerPortal serverPortal, IHttpClientSession httpClientSession, string originalServer, ServerInfo serverInfo)
        {
            var server = originalServer;
            var site = serverInfo.SiteIdentifier;
            // The stored enrolment answer decides below whether anything is cached at all.
            var enrollDeviceInfo = FileBasedEnrollDeviceInfoStorage.Singleton.ReadEnrollDeviceInfo(server, site);

 // Stays null when the condition below is false, so callers must handle a null fetcher.
 SheetOfflineVizFetcher offlineFetcher = null;

            // Only if the server supports Offline, and the server response for our call
            // to enroll says we should do caching, do the caching:
            if (serverPortal.Supports.OfflineViz && enrollDeviceInfo.SheetImageCachingAllowed && FeatureFlags.OfflineModeEnabled)
            {
                var cacheFreshnessInterval = FileBasedEnrollDeviceInfoStorage.Singleton.CreateInterval(server, site);
                var vizCacheDirectory = CreateSheetVizCacheDirectory(server, site);
                var sheetVizCache = new SheetVizCache(vizCacheDirectory);
                // Static assets are keyed by server alone, so every site on a server shares this
                // folder.
                var serverStaticAssetCacheDirectory = CreateServerStaticAssetCacheDirectory(server);
                var serverStaticAssetCache = new ServerStaticAssetCache(serverStaticAssetCacheDirectory);
                var persistentServerStaticAssetStorage = new PersistentServerStaticAssetsMetaData(serverStaticAssetCacheDirectory, new DefaultServerStaticAssetsMetaData());
                // The metadata is loaded before the fetching strategy gets it;
                // ConfigureAwait(false) means the rest may run off the caller's context.
                await persistentServerStaticAssetStorage.Initialize().ConfigureAwait(false);
                var authHttpClientSession = new AuthenticatedHttpClientSession(httpClientSession, serverPortal.GetFavoriteIdentifierList);
                string jsUserAgent = null;
                if (serverPortal.Supports.OfflineVizWithoutOverlay)
                    jsUserAgent = webViewUserAgent;
                var httpFetcher = new CachingSheetOfflineVizFetchingStrategy(new HttpSheetOfflineVizFetchingStrategy(serverInfo, new OfflineVizDocumentHttpService(authHttpClientSession, jsUserAgent), checked((int)ImageMetricsForDevice.ScaleFactor), ImageMetricsForDevice.Width, ImageMetricsForDevice.Height), sheetVizCache, serverStaticAssetCache, persistentServerStaticAssetStorage);
                // The server is started with the same cache objects the fetcher fills, so what is
                // fetched can be served locally.
                offlineLocalWebServer.Start(sheetVizCache, serverStaticAssetCache);
                offlineFetcher = new SheetOfflineVizFetcher(httpFetcher, cacheFreshnessInterval.ToTimeSpan);
            }
            return offlineFetcher;
        }

        public bool FavoritesCacheExists(string server, string site)
        {
            var favoriteSheetItemsCachePath = GetFavoriteSheetItemsCachePath(server, site);
            return directoryExists(favoriteSheetItemsCachePath);
        }

        IFolder CreateSheetVizCacheDirectory(string server, string site)
        {
            var path = GetCachePath(server, site);
            var subDirectory = Path.Combine(path, "sheetvizzes");
            return FileSystem.RootFolder.GetFolder(subDirectory, CreateOption.IfNeeded);
        }

        /// <summary>
        /// Calls GetCachePath without a site, giving "cache/&lt;server&gt;/serverstaticassets".
        /// </summary>
        IFolder CreateServerStaticAssetCacheDirectory(string server)
        {
            var path = GetCachePath(server);
            var subDirectory = Path.Combine(path, "serverstaticassets");
            return FileSystem.RootFolder.GetFolder(subDirectory, CreateOption.IfNeeded);
        }

        async Task SafeDeleteDirectory(string directory)
        {
            // To avoid a rare race condition I observed whereby an AccessViolationException occurred while deleting the directory (and its contents)
            // in this method, we move the directory to be deleted out of the way, then try to delete it. Worst case scenario is that we'll
            // get an exception and will log to analytics, but the directory will have been cleared and callers will proceed as if no errors
            // occurred.
            var newDirectory = string.Format("{0}_{1}", directory, Guid.NewGuid().ToString("N"));
            try
            {
                bool recursive = true;
                // If the move throws, nothing is deleted and the original folder stays where it
                // was.
                moveDirectory(directory, newDirectory);
                // Defer makes each retry run the delete again, and Observable.Start runs it off
                // the calling thread.
                await Observable.Defer(() => Observable.Start(() => deleteDirectory(newDirectory, recursive))).Retry(CancellationToken.None, 2, TimeSpan.FromMilliseconds(250));
            }
            catch (Exception ex)
            {
                // Errors are reported and swallowed, so ClearCache finishes without throwing.
                Analytics.Instance.Report(ex, Analytics.SeverityLevel.Error, null);
            }
        }
    }
}
