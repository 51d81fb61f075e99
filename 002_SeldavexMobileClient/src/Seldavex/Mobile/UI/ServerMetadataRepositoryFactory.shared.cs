/*
 * Builds the metadata repository for one server: favorites, recents and projects sheet lists,
 * field values, and an observable of image-cache updates. Favorites are the only list that can be
 * cached on the device. That choice depends on enrolling the device with the server and on the
 * local caching setting. When enrollment fails with a ClientException, it depends instead on
 * whether a favorites cache already exists. When caching is chosen, a disk-backed image cache, an
 * image strategy that saves originals, an updater and persistent sheet storage are wired into a
 * caching strategy. Recents and projects use non-caching strategies with the shared thumbnail
 * fetcher.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Cache;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.UI
{
	public class ServerMetadataRepositoryFactory: IServerMetadataRepositoryFactory
	{
		private readonly SheetImageCacheHelper sheetImageCacheHelper;
		/// <summary>
		/// Invoked once for each caching favorites strategy, at the time it is built, to get the
		/// session's cancellation token.
		/// </summary>
		private readonly Func<CancellationToken> sessionCancellationTokenProvider;
		/// <summary>
		/// Receives the final caching decision from EnrollDevice; true turns background fetch on.
		/// </summary>
		private readonly Action<bool> setBackgroundFetchInterval;

		public ServerMetadataRepositoryFactory(SheetImageCacheHelper sheetImageCacheHelper,
		                                       Func<CancellationToken> sessionCancellationTokenProvider,
		                                       Action<bool> setBackgroundFetchInterval)
		{
			this.sheetImageCacheHelper = sheetImageCacheHelper;
			this.sessionCancellationTokenProvider = sessionCancellationTokenProvider;
			this.setBackgroundFetchInterval = setBackgroundFetchInterval;
		}

		/// <summary>
		/// Favorites are awaited first because they may enroll the device over the network; the
		/// other strategies are built synchronously.
		/// </summary>
		public async Task<IServerMetadataRepository> Create(IServerPortal serverPortal, IHttpClientSession httpClientSession, string originalServerid, ServerInfo serverInfo, IFavoriteStatusService favoriteStatusService)
		{
			// One thumbnail fetcher shared by projects, recents and the non-caching favorites
			// path.
			var defaultImageFetcher = new SheetImageFetcher(new ThumbnailImageFetchingStrategy(serverPortal, 10));

			var favoritesSheetItemFetchingStrategy = await CreateSheetItemFetchingStrategyForFavorites(serverPortal, httpClientSession, originalServerid, serverInfo, defaultImageFetcher, favoriteStatusService);
			var recentsSheetItemFetchingStrategy = CreateSheetItemFetchingStrategyForRecents(serverPortal, defaultImageFetcher, favoriteStatusService);
			var projectsSheetItemFetchingStrategy = new NonCachingSheetItemFetchingStrategy(serverPortal.GetSheets, serverPortal.GetWorkbooks, StandardLayoutAttributes.ForThumbnailImages, defaultImageFetcher, favoriteStatusService, serverPortal.MarkAsRecentlyViewed);
			var fieldValuesRepository = new FieldValuesRepository(serverPortal.GetFieldValues, serverPortal.GetProjects, serverPortal.Supports.Filters, serverPortal.Supports.UnifiedApi, serverPortal.Supports.NestedProjects);

			var updatedFactory = sheetImageCacheHelper.SheetImageCacheUpdatedFactory;

			// The update observable is keyed by the original server id and the site identifier,
			// the same pair used for the favorites cache directories and storage.
			return new ServerMetadataRepository(favoritesSheetItemFetchingStrategy, recentsSheetItemFetchingStrategy, projectsSheetItemFetchingStrategy, fieldValuesRepository, updatedFactory.GetObservable(originalServerid, serverInfo.SiteIdentifier));
		}

		private async Task<ISheetItemFetchingStrategy> CreateSheetItemFetchingStrategyForFavorites(IServerPortal serverPortal, IHttpClientSession httpClientSession, string serverId, ServerInfo serverInfo, SheetImageFetcher defaultImageFetcher, IFavoriteStatusService favoriteStatusService)
		{
			var siteId = serverInfo.SiteIdentifier; // Assumes that siteId doesn't change during the session

			// Without sheet-image support these zero metrics stay unused, since shouldCache
			// remains false and the thumbnail strategy is returned.
			var imageMetrics = new ImageMetrics(0, 0, 0);
			var shouldCache = false;

			if (serverPortal.Supports.SheetImages)
			{
				imageMetrics = sheetImageCacheHelper.ImageMetricsForDevice;
				// Enrollment sends the device's image size and, as a side effect, switches
				// background fetch on or off.
				shouldCache = await EnrollDevice(serverPortal, serverId, siteId, imageMetrics);
			}

			if (shouldCache)
			{
				// Directories for this server and site are created before the image cache and
				// persistent storage for the same pair are created.
				sheetImageCacheHelper.CreateSheetImageCacheDirectories(serverId, siteId);

				// Reads the interval from enrollment info stored under the same server and site
				// ids that EnrollDevice saves to after a successful call.
				CacheFreshnessInterval interval = FileBasedEnrollDeviceInfoStorage.Singleton.CreateInterval(serverId, siteId);

				var sheetImageCache = sheetImageCacheHelper.CreateSheetImageCache(serverId, siteId, interval.ToTimeSpan);

				// The same interval TimeSpan is passed to the image cache, the image strategy and
				// the caching sheet strategy.
				var favoritesImageFetchingStrategy = CreateImageFetchingStrategyForFavorites(serverPortal, imageMetrics, interval, sheetImageCache);

				// Awaits an image fetch and disposes the result at once, so callers get the
				// fetch's work without holding the image; using also accepts a null result.
				Func<ISheetItem, CancellationToken, CacheFreshness, Task> fetchImage = async (sheetItem, cancellationToken, cacheFreshness) =>
				{
					using (await favoritesImageFetchingStrategy.GetImage(sheetItem, cancellationToken, cacheFreshness))
					{
					}
				};

				// Large thumbnails are read from the sheet image cache, and fetchImage is passed
				// in as the fetch delegate.
				var largeThumbnailFetchingStrategy = new SheetImageLargeThumbnailFetchingStrategy(sheetImageCache.GetLargeThumbnailImage, fetchImage);

				var favoritesImageFetcher = new SheetImageFetcher(favoritesImageFetchingStrategy, largeThumbnailFetchingStrategy);

				// Non-caching favorites strategy using the sheet-image fetcher, passed into the
				// caching strategy below.
				var nonCachingStrategy = new NonCachingSheetItemFetchingStrategy(serverPortal.GetFavoriteSheets, serverPortal.GetFavoriteWorkbooks, StandardLayoutAttributes.ForSheetImages, favoritesImageFetcher, favoriteStatusService, serverPortal.MarkAsRecentlyViewed);

				var favoritesSheetItemCacheUpdater = await CreateFavoritesSheetItemCacheUpdater(serverPortal, httpClientSession, serverId, serverInfo, favoritesImageFetchingStrategy);

				var persistentSheetItemStorage = sheetImageCacheHelper.CreatePersistentSheetImageStorage(serverId, siteId);

				// The provider is invoked here, so the caching strategy keeps the token of
				// whichever session is current when Create runs.
				return new CachingSheetItemFetchingStrategy(serverPortal.GetFavoriteSheets, serverPortal.GetFavoriteWorkbooks, interval.ToTimeSpan, StandardLayoutAttributes.ForSheetImages, favoritesImageFetcher, favoriteStatusService, serverPortal.MarkAsRecentlyViewed, persistentSheetItemStorage, nonCachingStrategy, favoritesSheetItemCacheUpdater, sessionCancellationTokenProvider());
			}
			// Reached when sheet images are unsupported, when enrollment or the local setting
			// disallows caching, or when enrollment failed and no favorites cache exists.
			return new NonCachingSheetItemFetchingStrategy(serverPortal.GetFavoriteSheets, serverPortal.GetFavoriteWorkbooks, StandardLayoutAttributes.ForThumbnailImages, defaultImageFetcher, favoriteStatusService, serverPortal.MarkAsRecentlyViewed);
		}

		/// <summary>
		/// The server's permission is overridden to false when local caching is disabled; e.g.
		/// allowed=true with CachingEnabled=false gives false. Exceptions other than
		/// ClientException propagate and skip the background-fetch update.
		/// </summary>
		private async Task<bool> EnrollDevice(IServerPortal serverPortal, string serverId, string siteId, ImageMetrics imageMetrics)
		{
			var shouldCache = false;

			try
			{
				// CancellationToken.None: the session's token cannot cancel enrollment.
				var enrollDeviceInfo = await serverPortal.EnrollDevice(imageMetrics.Width, imageMetrics.Height, (int) imageMetrics.ScaleFactor, CancellationToken.None);

				shouldCache = enrollDeviceInfo.SheetImageCachingAllowed;

				if (!sheetImageCacheHelper.CachingEnabled)
				{
					shouldCache = false;
				}

				// Analytics - track useful info from enroll API
				Analytics.Instance.Track(Marker.ServerParameters, new Dictionary<string, string>
				{
					{"SheetImageCachingAllowed", enrollDeviceInfo.SheetImageCachingAllowed.ToString()},
					{"SheetImageMaxAgeCeiling", enrollDeviceInfo.SheetImageMaxAgeCeiling?.ToString()},
					{"SheetImageMaxAgeFloor", enrollDeviceInfo.SheetImageMaxAgeFloor?.ToString()},
					{"CommentingAllowed", enrollDeviceInfo.CommentingAllowed.ToString()}
				});

				// Save the results of the network call to a file (if it succeeded).
				FileBasedEnrollDeviceInfoStorage.Singleton.SaveEnrollDeviceInfo(serverId, siteId, enrollDeviceInfo);
			}
			catch (ClientException)
			{
				// Network call failed...maybe airplane mode. Check if the cache exists already and is therefore eligible for use.
				shouldCache = sheetImageCacheHelper.FavoritesCacheExists(serverId, siteId);
			}

			// Enable or Disable background fetch.
			setBackgroundFetchInterval(shouldCache);

			return shouldCache;
		}

		/// <summary>
		/// Wraps a network sheet-image strategy in one that reads and saves originals through the
		/// sheet image cache.
		/// </summary>
		private IImageFetchingStrategy<ISheetItem> CreateImageFetchingStrategyForFavorites(IServerPortal serverPortal, ImageMetrics imageMetrics, CacheFreshnessInterval interval, SheetImageCache sheetImageCache)
		{
			// Returns the server update time of the cached original for a sheet id, or null when
			// none is cached; the image is disposed right after it is read.
			var originalImageFound = new Func<string, DateTimeOffset?>(sheetId =>
			                                                           {
				                                                           using (var image = sheetImageCache.GetOriginalImage(sheetId))
				                                                           {
					                                                           return image?.ServerUpdateTime;
				                                                           }
			                                                           });

			// ScaleFactor is cast to int here as in enrollment, so both calls send the same value.
			var strategy = new SheetImageFetchingStrategy(serverPortal, (int) imageMetrics.ScaleFactor, imageMetrics.Width, imageMetrics.Height, interval.ToTimeSpan, originalImageFound);

			return new CachingSheetImageFetchingStrategy(strategy, sheetImageCache.GetOriginalImage, sheetImageCache.SaveOriginalImage);
		}

		private async Task<SheetItemCacheUpdater> CreateFavoritesSheetItemCacheUpdater(IServerPortal serverPortal, IHttpClientSession httpClientSession, string serverId, ServerInfo serverInfo, IImageFetchingStrategy<ISheetItem> favoritesImageFetchingStrategy)
		{
			var sheetOfflineVizFetcher = await sheetImageCacheHelper.CreateSheetOfflineVizFetcher(serverPortal,
			                                                                                      httpClientSession,
			                                                                                      serverId,
			                                                                                      serverInfo);

			// The offline viz fetcher may be null; the delegate then returns a completed task, so
			// the updater can call it unconditionally.
			Func<ISheetItem, CacheFreshness, CancellationToken, Task> getSheetOfflineViz = (sheetItem, cacheFreshness, cancellationToken) =>
			                                                                                sheetOfflineVizFetcher == null ? Task.FromResult(0) : sheetOfflineVizFetcher.GetOfflineViz(sheetItem, cacheFreshness, cancellationToken);

			// The updater is given an image refresh through the favorites strategy, which disposes
			// the image at once, and the offline viz delegate.
			return new SheetItemCacheUpdater(async(sheetItem, cacheFreshness, cancellationToken) =>
			                                 {
				                                 using (await favoritesImageFetchingStrategy.GetImage(sheetItem, cancellationToken, cacheFreshness))
				                                 {
				                                 }
			                                 }, getSheetOfflineViz);
		}

		private ISheetItemFetchingStrategy CreateSheetItemFetchingStrategyForRecents(IServerPortal serverPortal, SheetImageFetcher defaultImageFetcher, IFavoriteStatusService favoriteStatusService)
		{
			// With the unified API, recents come from a detailed-recents query that keeps the
			// caller's search and filters but always sorts by LastAccessedAt descending; a null
			// query becomes one with no search or filters.
			if (serverPortal.Supports.UnifiedApi)
			{
				return new NonCachingSheetItemFetchingStrategy((query, cancellationToken) =>
				{
					var sortOrder = new[] {new SortField(FieldIdentifier.LastAccessedAt, SortDirection.Descending)};
					var recentsQuery = (query == null) ? new Query(null, null, sortOrder) : new Query(query.Search, query.Filters, sortOrder);
					return serverPortal.GetDetailedRecents(recentsQuery, cancellationToken);
				}, StandardLayoutAttributes.ForThumbnailImages, defaultImageFetcher, favoriteStatusService, serverPortal.MarkAsRecentlyViewed, serverPortal.GetSheets);
			}
			else
			{
				// Otherwise the separate recent sheets and recent workbooks calls are used, in the
				// same way as for projects.
				return new NonCachingSheetItemFetchingStrategy(serverPortal.GetRecentSheets, serverPortal.GetRecentWorkbooks, StandardLayoutAttributes.ForThumbnailImages, defaultImageFetcher, favoriteStatusService, serverPortal.MarkAsRecentlyViewed);
			}
		}
	}
}
