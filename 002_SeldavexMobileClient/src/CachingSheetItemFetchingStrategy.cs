/*
 * Serves sheet items from a persistent on-device cache and refreshes that cache in the background.
 * GetSheetItems answers queries the cache can evaluate (type filters and sorts) with a collection
 * model backed by GetPrimaryPagedCollections, and passes every other query to a second fetching
 * strategy. A refresh goes through a TaskSynchronizer keyed by CacheFreshness. It downloads every
 * page of the unfiltered list, saves it, and signals cachedPrimarySheetItemsChanged so each
 * cache-backed stream emits a new collection. It then saves each workbook's child sheets and
 * finally hands the primary and cached child items to SheetItemCacheUpdater. GetChildSheets serves
 * one workbook's child sheets, the cached copy first and a server update after.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    public sealed class CachingSheetItemFetchingStrategy : ISheetItemFetchingStrategy
    {
        #region Fields

        /// <summary>
        /// Builds a paged server collection for a query; the refresh always calls it with a null
        /// query, so only the unfiltered list is downloaded and cached.
        /// </summary>
        private readonly Func<Query, IPagedCollection<ISheetItem>> getSheetItemCollection;
        /// <summary>
        /// Maps a freshness level to a time span; used only to order freshness levels in
        /// CompareCacheFreshness.
        /// </summary>
        private readonly Func<CacheFreshness, TimeSpan> toTimeSpan;
        private readonly IFavoriteStatusService favoriteStatusService;
        /// <summary>
        /// Raised once per refresh after the primary list is saved, carrying the refresh's token.
        /// Every stream from GetPrimaryPagedCollections re-reads the cache on each signal, and
        /// GetCurrentCollection waits for the first one when the cache is empty.
        /// </summary>
        private readonly ISubject<System.Threading.CancellationToken> cachedPrimarySheetItemsChanged;
        private readonly IPersistentSheetItemStorage persistentSheetItemStorage;
        /// <summary>
        /// Handles every query CanApplyQueryOnSheetItemCache rejects, such as text searches.
        /// </summary>
        private readonly ISheetItemFetchingStrategy querySheetItemFetchingStrategy;
        private readonly SheetItemCacheUpdater sheetItemCacheUpdater;
        /// <summary>
        /// Fetches a workbook's child sheets; set to getSheetItemCollection when no child fetcher
        /// is supplied.
        /// </summary>
        private readonly Func<Query, IPagedCollection<ISheetItem>> getChildSheetItemCollection;
        private readonly CancellationToken cancellationToken;
        /// <summary>
        /// Filter expression types the cache can evaluate. Matching uses the exact runtime type, so
        /// a subclass of SheetItemTypeFilterExpression does not qualify.
        /// </summary>
        private readonly static IEnumerable<Type> OfflineFilters = new[] { typeof(SheetItemTypeFilterExpression) };
        /// <summary>
        /// Shared model for default queries (null, or no filters with either no sort or one
        /// descending LastAccessedAt sort); every such GetSheetItems call returns this same
        /// instance.
        /// </summary>
        private readonly ISheetItemCollectionModel primarySheetItemCollectionModel;
        /// <summary>
        /// Factory that captures the constructor's layout, image and refresh dependencies, so they
        /// need not be stored as fields.
        /// </summary>
        private readonly Func<Query, ISheetItemCollectionModel> createSheetItemCollectionModel;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Merges separate sheet and workbook fetchers into one paged source and passes null for
        /// the child fetcher, so child sheets come from the merged source too.
        /// </summary>
        public CachingSheetItemFetchingStrategy(
            Func<Query, int, System.Threading.CancellationToken, Task<ItemPage<Sheet>>> getSheets,
            Func<Query, int, System.Threading.CancellationToken, Task<ItemPage<Workbook>>> getWorkbooks,
            Func<CacheFreshness, TimeSpan> toTimeSpan,
            ILayoutAttributes layoutAttributes,
            SheetImageFetcher imageFetcher,
            IFavoriteStatusService favoriteStatusService,
            Func<ISheetItem, System.Threading.CancellationToken, Task> markAsRecentlyViewed,
            IPersistentSheetItemStorage persistentSheetItemStorage,
            ISheetItemFetchingStrategy querySheetItemFetchingStrategy,
            SheetItemCacheUpdater sheetItemCacheUpdater,
            CancellationToken cancellationToken)
            : this(SheetItemFetchingStrategyHelper.CreateMergedPagedCollectionFetcher(getSheets, getWorkbooks),
                toTimeSpan,
                layoutAttributes,
                imageFetcher,
                favoriteStatusService,
                markAsRecentlyViewed,
                persistentSheetItemStorage,
                querySheetItemFetchingStrategy,
                sheetItemCacheUpdater,
                cancellationToken,
                null)
        { }

        /// <summary>
        /// Uses one combined item fetcher for the primary list and a separate fetcher for a
        /// workbook's child sheets.
        /// </summary>
        public CachingSheetItemFetchingStrategy(
            Func<Query, System.Threading.CancellationToken, Task<ItemPage<ISheetItem>>> getSheetItems,
            Func<CacheFreshness, TimeSpan> toTimeSpan,
            ILayoutAttributes layoutAttributes,
            SheetImageFetcher imageFetcher,
            IFavoriteStatusService favoriteStatusService,
            Func<ISheetItem, System.Threading.CancellationToken, Task> markAsRecentlyViewed,
            IPersistentSheetItemStorage persistentSheetItemStorage,
            ISheetItemFetchingStrategy querySheetItemFetchingStrategy,
            SheetItemCacheUpdater sheetItemCacheUpdater,
            CancellationToken cancellationToken,
            Func<Query, int, System.Threading.CancellationToken, Task<ItemPage<Sheet>>> getChildSheets)
            : this(SheetItemFetchingStrategyHelper.CreatePagedCollectionFetcher(getSheetItems),
                toTimeSpan,
                layoutAttributes,
                imageFetcher,
                favoriteStatusService,
                markAsRecentlyViewed,
                persistentSheetItemStorage,
                querySheetItemFetchingStrategy,
                sheetItemCacheUpdater,
                cancellationToken,
                SheetItemFetchingStrategyHelper.CreatePagedCollectionFetcher(getChildSheets))
        { }

        /// <summary>
        /// Validates every dependency except the child fetcher, which may be null; the token is a
        /// struct and needs no check.
        /// </summary>
        private CachingSheetItemFetchingStrategy(
            Func<Query, IPagedCollection<ISheetItem>> getSheetItemCollection,
             Func<CacheFreshness, TimeSpan> toTimeSpan,
            ILayoutAttributes layoutAttributes,
            SheetImageFetcher imageFetcher,
            IFavoriteStatusService favoriteStatusService,
            Func<ISheetItem, System.Threading.CancellationToken, Task> markAsRecentlyViewed,
            IPersistentSheetItemStorage persistentSheetItemStorage,
            ISheetItemFetchingStrategy querySheetItemFetchingStrategy,
            SheetItemCacheUpdater sheetItemCacheUpdater,
            CancellationToken cancellationToken,
            Func<Query, IPagedCollection<ISheetItem>> getChildSheets)
        {
            if (getSheetItemCollection == null)
                throw new ArgumentNullException("getSheetItemCollection");
            if (toTimeSpan == null)
                throw new ArgumentNullException("toTimeSpan");
            if (layoutAttributes == null)
                throw new ArgumentNullException("layoutAttributes");
            if (imageFetcher == null)
                throw new ArgumentNullException("imageFetcher");
            if (favoriteStatusService == null)
                throw new ArgumentNullException("favoriteStatusService");
            if (markAsRecentlyViewed == null)
                throw new ArgumentNullException("markAsRecentlyViewed");
            if (persistentSheetItemStorage == null)
                throw new ArgumentNullException("persistentSheetItemStorage");
            if (querySheetItemFetchingStrategy == null)
                throw new ArgumentNullException("querySheetItemFetchingStrategy");
            if (sheetItemCacheUpdater == null)
                throw new ArgumentNullException("sheetItemCacheUpdater");
            // Without a child fetcher, the child query from SheetItemQueryHelper is sent to the
            // primary fetcher.
            if (getChildSheets == null)
                getChildSheets = getSheetItemCollection;

            this.getSheetItemCollection = getSheetItemCollection;
            this.toTimeSpan = toTimeSpan;
            this.persistentSheetItemStorage = persistentSheetItemStorage;
            this.favoriteStatusService = favoriteStatusService;
            this.querySheetItemFetchingStrategy = querySheetItemFetchingStrategy;
            this.sheetItemCacheUpdater = sheetItemCacheUpdater;
            this.cancellationToken = cancellationToken;
            this.getChildSheetItemCollection = getChildSheets;

            this.cachedPrimarySheetItemsChanged = new Subject<System.Threading.CancellationToken>();

            // One synchronizer is shared by the primary model and every model the factory creates,
            // so refresh requests from any of them go through the same Refresh delegate and
            // freshness comparer.
            var refreshTaskSynchronizer = new TaskSynchronizer<CacheFreshness>(Refresh, CompareCacheFreshness, this.cancellationToken);
            // Called before primarySheetItemCollectionModel is assigned. GetCurrentCollection
            // reads that field only when page 0 is fetched, not when the stream is built.
            var primarySheetItems = GetPrimaryPagedCollections();

            // The refresh delegate passed here ignores the token the model supplies and relies on
            // the token the synchronizer was created with.
            primarySheetItemCollectionModel = new SheetItemCollectionModel(
                primarySheetItems,
                layoutAttributes,
                imageFetcher,
                favoriteStatusService,
                markAsRecentlyViewed,
                (cacheFreshness, _) => refreshTaskSynchronizer.GetTask(cacheFreshness),
                GetChildSheets);

            createSheetItemCollectionModel = query => CreateSheetItemCollectionModel(
                query,
                layoutAttributes,
                imageFetcher,
                favoriteStatusService,
                markAsRecentlyViewed,
                refreshTaskSynchronizer);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Returns the shared primary model when the query adds nothing to the default order.
        /// Otherwise it builds a new model whose collections apply the query to the cached list on
        /// each load, sharing the same refresh synchronizer.
        /// </summary>
        private ISheetItemCollectionModel CreateSheetItemCollectionModel(
            Query query,
            ILayoutAttributes layoutAttributes,
            SheetImageFetcher imageFetcher,
            IFavoriteStatusService favoriteStatusService,
            Func<ISheetItem, System.Threading.CancellationToken, Task> markAsRecentlyViewed,
            TaskSynchronizer<CacheFreshness> refreshTaskSynchronizer)
        {
            if (PrimaryCollectionSatisfiesQuery(query))
                return primarySheetItemCollectionModel;

            return new SheetItemCollectionModel(
                GetPrimaryPagedCollections(query),
                layoutAttributes,
                imageFetcher,
                favoriteStatusService,
                markAsRecentlyViewed,
                (cacheFreshness, _) => refreshTaskSynchronizer.GetTask(cacheFreshness),
                GetChildSheets);
        }

        /// <summary>
        /// Orders freshness levels by their mapped time spans. For example, if one level maps to 5
        /// minutes and another to 1 hour, the first compares as less.
        /// </summary>
        private int CompareCacheFreshness(CacheFreshness x, CacheFreshness y)
        {
            return TimeSpan.Compare(toTimeSpan(x), toTimeSpan(y));
        }

        /// <summary>
        /// True when the cached list can be shown as is: a null query, or no filters with either no
        /// sort or exactly one descending LastAccessedAt sort. A query sorting ascending by
        /// LastAccessedAt, or with any filter, gives false.
        /// </summary>
        private static bool PrimaryCollectionSatisfiesQuery(Query query)
        {
            if (query == null)
                return true;

            if (!query.HasFilters)
            {
                if (query.SortFields.Count == 0)
                    return true;
                if (query.SortFields.Count == 1)
                {
                    var sortField = query.SortFields[0];
                    return sortField.Field == FieldIdentifier.LastAccessedAt &&
                        sortField.Direction == SortDirection.Descending;
                }
            }
            return false;
        }

        /// <summary>
        /// Decides whether the cache can answer a query. Sorts alone never block it, because
        /// ApplyQueryOnSheetItemCache can reorder the cached list. Filters pass only when there is
        /// no search text and each filter's type is in OfflineFilters.
        /// </summary>
        private static bool CanApplyQueryOnSheetItemCache(Query query)
        {
            if (query == null || !query.HasFilters)
                return true;
            // A text search needs the server. HasFilters counts search text, so a search with no
            // other filter also reaches this check.
            if (!string.IsNullOrEmpty(query.Search))
                return false;
            return query.Filters.All(filterExpression => OfflineFilters.Contains(filterExpression.GetType()));
        }

        /// <summary>
        /// Evaluates an offline-capable query in memory. The cached list is treated as already in
        /// descending LastAccessedAt order: that query returns the list unchanged, and the
        /// ascending order is made by reversing it rather than sorting.
        /// </summary>
        private static IReadOnlyList<ISheetItem> ApplyQueryOnSheetItemCache(
            IReadOnlyList<ISheetItem> source,
            Query query)
        {
            if (PrimaryCollectionSatisfiesQuery(query))
                return source;

            IEnumerable<ISheetItem> result = source;

            var sheetItemType = SheetItemQueryHelper.FindSheetItemType(query);
            // A type filter for workbooks keeps only workbooks, and any other type keeps every
            // non-workbook item; with no type filter nothing is removed.
            if (sheetItemType != null)
            {
                var onlyWorkbooks = (sheetItemType.Value == SheetItemType.Workbook);
                result = result.Where(sheetItem => sheetItem.IsWorkbook == onlyWorkbooks);
            }

            if (query.SortFields.Count == 1 &&  query.SortFields[0].Field == FieldIdentifier.LastAccessedAt &&
                query.SortFields[0].Direction == SortDirection.Ascending)
            {
                result = result.Reverse();
            }
            else
            {
                // Any other sort, including no sort when a type filter is present, uses the
                // comparer SheetItemQueryHelper builds from the query. OrderBy is stable, so equal
                // items keep their cached order.
                var comparer = SheetItemQueryHelper.GetComparer(query);
                result = result.OrderBy(x => x, comparer);
            }

            // ToArray runs the deferred Where, Reverse and OrderBy once, so the page holds a fixed
            // list.
            return result.ToArray();
        }

        /// <summary>
        /// Builds the item stream behind a collection model. It first emits a collection that loads
        /// from the cache, waiting for a refresh if the cache is empty, then one cache-backed
        /// collection per cachedPrimarySheetItemsChanged signal. A null query means the unfiltered
        /// primary list.
        /// </summary>
        private IObservable<IPagedCollection<ISheetItem>> GetPrimaryPagedCollections(Query query = null)
        {
            var instanceCancellation = cancellationToken;
            var cachedPrimarySheetItemsCollection = Observable
                .Create<IPagedCollection<ISheetItem>>(observer =>
                {
                    // Runs once per subscription; the collection loads nothing until its page is
                    // requested.
                    observer.OnNext(GetCurrentCollection(query, instanceCancellation));
                    observer.OnCompleted();
                    return Disposable.Empty;
                });
            // Each signal builds a new collection bound to that refresh's token, so its page load
            // re-reads storage after the save.
            var updatedPrimarySheetItemsCollection = cachedPrimarySheetItemsChanged
                .Select(ct => GetCachedCollection(query, ct));
            // Concat subscribes to the subject only after the first collection completes.
            // Multicast through a ReplaySubject of size 1 lets subscribers share one upstream
            // subscription once connected, and hands late subscribers the most recent collection.
            return cachedPrimarySheetItemsCollection
                .Concat(updatedPrimarySheetItemsCollection)
                .Multicast(() => new ReplaySubject<IPagedCollection<ISheetItem>>(1));
        }

        /// <summary>
        /// Downloads every remaining page, then stores the whole list under the workbook's id for
        /// child sheets, or under a null id for the primary list. Storage is written only after all
        /// pages arrive, so a failed page fetch throws before any save.
        /// </summary>
        private async Task SaveCachedCollection(
            IPagedCollection<ISheetItem> pagedCollection,
            CancellationToken cancellationToken,
            Workbook workbook = null)
        {
            while (pagedCollection.HasMorePages)
                await pagedCollection.FetchNextPage(cancellationToken).ConfigureAwait(false);

            var sheetItems = new List<ISheetItem>(pagedCollection.Count);
            for (var i = 0; i < pagedCollection.Count; i++)
                sheetItems.Add(pagedCollection[i]);

            var workbookIdentifier = (workbook != null) ? workbook.Id : null;
            await persistentSheetItemStorage
                .SaveSheetItems(sheetItems, cancellationToken, workbookIdentifier)
                .ConfigureAwait(false);
        }

        private IPagedCollection<ISheetItem> GetCachedChildCollection(
            CancellationToken cancellationToken,
            Workbook workbook)
        {
            return new PagedCollection<ISheetItem>(async (pageNumber, ct) =>
            {
                // Only page 0 exists, because that page is marked as the last one.
                if (pageNumber != 0)
                    throw new ArgumentOutOfRangeException("pageNumber");

                var cachedSheetItems = await persistentSheetItemStorage
                    .GetSheetItems(ct, workbook.Id)
                    .ConfigureAwait(false);
                // The whole cached list is page 0, the last page.
                return ((cachedSheetItems != null) ?
                    Page.Create(cachedSheetItems, isLastPage: true) :
                    Page.Empty<ISheetItem>());
            });
        }

        /// <summary>
        /// Reads the cached primary list (null workbook id) and applies the query to it. Returns
        /// null when storage returns null; GetCurrentCollection treats that as nothing cached yet,
        /// and GetCachedCollection turns it into an empty page.
        /// </summary>
        private async Task<IPage<ISheetItem>> GetCachedCollectionPage(Query query, CancellationToken cancellationToken)
        {
            var cachedSheetItems = await persistentSheetItemStorage
                .GetSheetItems(cancellationToken, null)
                .ConfigureAwait(false);
            if (cachedSheetItems != null)
            {
                var page = ApplyQueryOnSheetItemCache(cachedSheetItems, query);
                return Page.Create(page, isLastPage: true);
            }
            return null;
        }

        /// <summary>
        /// Collection emitted after each refresh signal. Unlike GetCurrentCollection it never
        /// waits, because the signal follows a save.
        /// </summary>
        private IPagedCollection<ISheetItem> GetCachedCollection(
            Query query,
            CancellationToken cancellationToken)
        {
            return new PagedCollection<ISheetItem>(async (pageNumber, ct) =>
            {
                if (pageNumber != 0)
                    throw new ArgumentOutOfRangeException("pageNumber");

                return (await GetCachedCollectionPage(query, ct)) ?? Page.Empty<ISheetItem>();
            });
        }

        /// <summary>
        /// Downloads and saves the child sheets of each workbook in the fetched primary list, one
        /// workbook at a time. Only loaded items are read, which is all of them because
        /// SaveCachedCollection has already drained the pages.
        /// </summary>
        private async Task UpdateChildSheets(IPagedCollection<ISheetItem> pagedCollection, CancellationToken cancellationToken)
        {
            using (Analytics.Instance.TrackTime(Marker.UpdateChildSheets,
                    new Dictionary<string, string> { { "Total", String.Format("{0}", pagedCollection.Count) } }))
            {
                IList<Exception> exceptions = new List<Exception>();

                for (var itemIndex = 0; itemIndex < pagedCollection.Count; itemIndex++)
                {
                    // Checked before each item, so a cancelled refresh stops here with
                    // OperationCanceledException, even though cancellations inside a single save
                    // are swallowed below.
                    cancellationToken.ThrowIfCancellationRequested();

                    var sheetItem = pagedCollection[itemIndex];
                    if (sheetItem.IsWorkbook)
                    {
                        var workbook = (Workbook)sheetItem;
                        var childCollection = getChildSheetItemCollection(SheetItemQueryHelper.GetQueryForChildSheets(workbook));
                        // A failure for one workbook is recorded and the loop moves on; a
                        // cancellation inside a save is ignored here and caught by the check at
                        // the next item.
                        try
                        {
                            await SaveCachedCollection(childCollection, cancellationToken, workbook).ConfigureAwait(false);
                        }
                        catch (OperationCanceledException)
                        {
                            // no-op
                        }
                        catch (Exception e)
                        {
                            exceptions.Add(e);
                        }
                    }
                }

                // Thrown after every workbook has been tried. For example, 5 workbooks with 2
                // failures give an AggregateException with 2 inner exceptions, and the other 3
                // child lists stay saved.
                if (exceptions.Count > 0)
                    throw new AggregateException("Failed to fetch child sheets for one or more workbooks", exceptions);
            }
        }

        /// <summary>
        /// Downloads and saves the full unfiltered list and returns it fully loaded for the child
        /// step. The favorite status reset happens only after the save succeeds; a failed download
        /// throws before it.
        /// </summary>
        private async Task<IPagedCollection<ISheetItem>> UpdatePrimarySheets(CancellationToken cancellationToken)
        {
            using (Analytics.Instance.TrackTime(Marker.UpdatePrimarySheets))
            {
                var fetchedCollection = getSheetItemCollection(null);
                await SaveCachedCollection(fetchedCollection, cancellationToken).ConfigureAwait(false);
                favoriteStatusService.Reset();

                return fetchedCollection;
            }
        }

        /// <summary>
        /// Refresh delegate run by the TaskSynchronizer on a thread-pool task. The primary list is
        /// saved before the signal so readers see new data. The signal comes before the child
        /// downloads so the list appears without waiting for them. The cache updater runs last
        /// because it reads child lists back from storage. An exception in any step skips the later
        /// ones.
        /// </summary>
        private Task Refresh(CacheFreshness cacheFreshness, CancellationToken cancellationToken)
        {
            return Task.Run(async () =>
            {
                var fetchedCollection = await UpdatePrimarySheets(cancellationToken);

                cachedPrimarySheetItemsChanged.OnNext(cancellationToken);

                await UpdateChildSheets(fetchedCollection, cancellationToken).ConfigureAwait(false);

                using (Analytics.Instance.TrackTime(Marker.UpdateSheetItemCacheTiming, new Dictionary<string, string>
                    {
                        { "Total", String.Format("{0}", fetchedCollection.Count) },
                        { "cacheFreshness", String.Format("{0}", cacheFreshness) }
                    }))
                {
                    // Feeds the updater the primary items followed by each workbook's cached child
                    // sheets.
                    await sheetItemCacheUpdater.UpdateCache(
                        GetCachedSheetItemsSequence(fetchedCollection, cancellationToken),
                        cacheFreshness, cancellationToken);
                }
            });
        }

        /// <summary>
        /// Emits every primary item, then the cached child sheets of each workbook. The primary
        /// stream is cold, so it is walked twice: once for its own items and once to drive the
        /// child lookups.
        /// </summary>
        private IObservable<ISheetItem> GetCachedSheetItemsSequence(
            IPagedCollection<ISheetItem> pagedCollection,
            CancellationToken cancellationToken)
        {
            var primarySheetItemsCollection = GetObservable(pagedCollection,
                _ => true);
            // SelectMany starts one storage read per item. Concat then emits each workbook's child
            // sequence in full before the next, in the order the reads complete.
            var cachedChildSheetItems = primarySheetItemsCollection
                .SelectMany(sheetItem => Observable.FromAsync(() => GetCachedChildSheetsSequence(sheetItem, cancellationToken)))
                .Concat();
            return primarySheetItemsCollection.Concat(cachedChildSheetItems);
        }

        private async Task<IObservable<ISheetItem>> GetCachedChildSheetsSequence(
            ISheetItem sheetItem,
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (sheetItem.IsWorkbook)
            {
                var cachedChildSheetsCollection = GetCachedChildCollection(cancellationToken, (Workbook)sheetItem);
                while (cachedChildSheetsCollection.HasMorePages)
                    await cachedChildSheetsCollection.FetchNextPage(cancellationToken).ConfigureAwait(false);
                // Drops the workbook item itself, compared by reference, if it appears in its own
                // child list.
                return GetObservable(cachedChildSheetsCollection, childSheetItem => childSheetItem != sheetItem);
            }
            return Observable.Empty<ISheetItem>();
        }

        /// <summary>
        /// Emits only the items already loaded into the collection, synchronously on subscribe,
        /// then completes; callers load all pages first.
        /// </summary>
        private static IObservable<ISheetItem> GetObservable(
            IPagedCollection<ISheetItem> pagedCollection,
            Func<ISheetItem, bool> predicate)
        {
            return Observable.Create<ISheetItem>(observer =>
            {
                for (var i = 0; i < pagedCollection.Count; i++)
                {
                    var sheetItem = pagedCollection[i];
                    if (predicate(sheetItem))
                        observer.OnNext(sheetItem);
                }
                observer.OnCompleted();
                return Disposable.Empty;
            });
        }

        /// <summary>
        /// First collection a model sees. If the cache holds a list, it is returned filtered. If
        /// not, the fetch waits for whichever finishes first, the next change signal or an Expired
        /// refresh on the primary model, then reads the cache again and falls back to an empty
        /// page.
        /// </summary>
        private IPagedCollection<ISheetItem> GetCurrentCollection(Query query, CancellationToken cancellationToken)
        {
            return new PagedCollection<ISheetItem>(async (pageNumber, ct) =>
            {
                if (pageNumber != 0)
                    throw new ArgumentOutOfRangeException("pageNumber");

                var cachedSheetItems = await GetCachedCollectionPage(query, ct);
                if (cachedSheetItems != null)
                    return cachedSheetItems;

                // Wait for new sheet items to be ready
                var freshSheetItemsReady = (Task)cachedPrimarySheetItemsChanged.FirstAsync().ToTask();
                // FirstAsync is already subscribed through ToTask before the refresh is requested,
                // so a signal raised during the request is not missed.
                var primaryCollectionRefreshT = primarySheetItemCollectionModel.RequestRefresh(cancellationToken, CacheFreshness.Expired);
                // The outer await yields the task that finished first; the inner await rethrows
                // its exception, so a failed refresh fails this page load.
                await await Task.WhenAny(freshSheetItemsReady, primaryCollectionRefreshT);

                // Uses the page's own token, while the refresh request above uses the instance
                // token.
                cachedSheetItems = await GetCachedCollectionPage(query, ct);
                return cachedSheetItems ?? Page.Empty<ISheetItem>();
            });
        }

        /// <summary>
        /// Returns a stream of child collections for one item; non-workbooks get a single empty
        /// collection. For a workbook, the cached child list is emitted first, then the freshly
        /// downloaded and saved list. If nothing is cached or the read fails, only the download is
        /// emitted, and if that also fails, the sheets embedded in the workbook are used.
        /// </summary>
        private IObservable<IPagedCollection<ISheetItem>> GetChildSheets(ISheetItem sheetItem)
        {
            if (!sheetItem.IsWorkbook)
                return Observable.Return(PagedCollection.Empty<ISheetItem>());

            var workbook = (Workbook)sheetItem;

            // First fetch cached child sheets to make 'em visible
            var cachedChildSheets = Observable.FromAsync(async (cancellationToken) =>
            {
                // FromAsync passes a token that Rx cancels when the subscriber unsubscribes.
                var items = await persistentSheetItemStorage.GetSheetItems(cancellationToken, workbook.Id).ConfigureAwait(false);
                return ((items != null) ? items.ToPagedCollection() : null);
            });

            // Then update metadata for all child sheets
            var updatedCachedChildSheets = Observable.FromAsync(async (cancellationToken) =>
            {
                // Runs only when subscribed inside SelectMany below, so the download starts after
                // the cached read has finished.
                var pagedCollection = getChildSheetItemCollection(
                    SheetItemQueryHelper.GetQueryForChildSheets(workbook));
                await SaveCachedCollection(pagedCollection, cancellationToken, workbook).ConfigureAwait(false);
                return pagedCollection;
            });

            // Fall back on child collection embedded in the workbook
            const IPagedCollection<ISheetItem> noValue = null;
            // A read error becomes null, the same as an empty cache, so both take the download
            // path.
            var embeddedChildCollection = Observable.Return(noValue);

            return cachedChildSheets
                .Catch(embeddedChildCollection)
                .SelectMany(cachedCollection =>
                {
                    if (cachedCollection == null)
                    {
                        var fallbackLiveCollection = Observable.Return(workbook.Sheets.ToPagedCollection());
                        return updatedCachedChildSheets.Catch(fallbackLiveCollection);
                    }

                    // With a cached list the caller sees it at once, and a failed update just
                    // completes the stream. For example, offline with a cached list gives one
                    // emission, then completion.
                    return Observable
                        .Return(cachedCollection)
                        .Concat(updatedCachedChildSheets.Catch(Observable.Empty<IPagedCollection<ISheetItem>>()));
                });
        }

        /// <summary>
        /// Takes the cache path only for queries it can evaluate offline. Each such call also
        /// requests an Expired refresh through the model and returns without awaiting it.
        /// </summary>
        public ISheetItemCollectionModel GetSheetItems(Query query = null)
        {
            if (CanApplyQueryOnSheetItemCache(query))
            {
                var collectionModel = createSheetItemCollectionModel(query);
                collectionModel.RequestRefresh(cancellationToken, CacheFreshness.Expired);
                return collectionModel;
            }
            // Text searches and other filters go straight to the query strategy, with no caching.
            return querySheetItemFetchingStrategy.GetSheetItems(query);
        }
        #endregion Methods
    }
}
