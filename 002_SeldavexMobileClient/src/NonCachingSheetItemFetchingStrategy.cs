/*
 * Builds sheet item collection models whose data always comes straight from the supplied fetch
 * delegates, with no cache in between. The constructors turn the raw page fetchers into collection
 * factories, and the protected one checks them and stores them. Every fetch goes through
 * FetchCollection, which also resets the favorite status service. GetSheetItems fetches right away
 * and keeps the newest collection in a replay subject. Its refresh callback pushes a fresh fetch
 * into that subject, and child sheets are fetched on demand for workbooks only.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    ///   Simple strategy that just goes to the REST API for each fetch.
    /// </summary>
    public class NonCachingSheetItemFetchingStrategy : ISheetItemFetchingStrategy
    {
        /// <summary>
        /// Builds the paged collection for a top-level query. Used for the first load and for every
        /// refresh.
        /// </summary>
        private readonly Func<Query, IPagedCollection<ISheetItem>> getSheetItemCollection;
        private readonly ILayoutAttributes layoutAttributes;
        private readonly SheetImageFetcher imageFetcher;
        private readonly IFavoriteStatusService favoriteStatusService;
        private readonly Func<ISheetItem, CancellationToken, Task> markAsRecentlyViewed;
        /// <summary>
        /// Builds the paged collection for a workbook's child sheets. It is the same as
        /// getSheetItemCollection when the constructor gets no child fetcher.
        /// </summary>
        private readonly Func<Query, IPagedCollection<ISheetItem>> getChildSheetItemCollection;


        /// <summary>
        /// Merges the separate sheet and workbook page fetchers into one collection factory. It
        /// passes null for child sheets, so child queries also use the merged factory.
        /// </summary>
        public NonCachingSheetItemFetchingStrategy(Func<Query, int, CancellationToken, Task<ItemPage<Sheet>>> getSheets, 
                                                   Func<Query, int, CancellationToken, Task<ItemPage<Workbook>>> getWorkbooks, ILayoutAttributes layoutAttributes, 
                                                   SheetImageFetcher imageFetcher, IFavoriteStatusService favoriteStatusService,
                                                   Func<ISheetItem, CancellationToken, Task> markAsRecentlyViewed)
            : this(SheetItemFetchingStrategyHelper.CreateMergedPagedCollectionFetcher(getSheets, getWorkbooks), layoutAttributes, imageFetcher, favoriteStatusService, markAsRecentlyViewed, null)
        {
        }


        /// <summary>
        /// Wraps one combined item fetcher for top-level queries and a separate sheet fetcher for
        /// workbook children.
        /// </summary>
        public NonCachingSheetItemFetchingStrategy(Func<Query, CancellationToken, Task<ItemPage<ISheetItem>>> getSheetItems, ILayoutAttributes layoutAttributes,
                                                   SheetImageFetcher imageFetcher, IFavoriteStatusService favoriteStatusService,
                                                   Func<ISheetItem, CancellationToken, Task> markAsRecentlyViewed, Func<Query, int, CancellationToken, Task<ItemPage<Sheet>>> getChildSheets)
            : this(SheetItemFetchingStrategyHelper.CreatePagedCollectionFetcher(getSheetItems), layoutAttributes, imageFetcher, favoriteStatusService, markAsRecentlyViewed, SheetItemFetchingStrategyHelper.CreatePagedCollectionFetcher(getChildSheets)) 
        {
        }


        protected NonCachingSheetItemFetchingStrategy(Func<Query, IPagedCollection<ISheetItem>> getSheetItemCollection, ILayoutAttributes layoutAttributes, SheetImageFetcher imageFetcher, IFavoriteStatusService favoriteStatusService, Func<ISheetItem, CancellationToken, Task> markAsRecentlyViewed, Func<Query, IPagedCollection<ISheetItem>> getChildSheets)
        {
            if (getSheetItemCollection == null)
                throw new ArgumentNullException("getSheetItemCollection");
            if (layoutAttributes == null)
                throw new ArgumentNullException("layoutAttributes");
            if (imageFetcher == null)
                throw new ArgumentNullException("imageFetcher");
            if (favoriteStatusService == null)
                throw new ArgumentNullException("favoriteStatusService");
            if (markAsRecentlyViewed == null)
                throw new ArgumentNullException("markAsRecentlyViewed");

            // Falling back here means GetChildSheets always has a delegate to call.
            if (getChildSheets == null)
                getChildSheets = getSheetItemCollection;

            this.getSheetItemCollection = getSheetItemCollection;
            this.layoutAttributes = layoutAttributes;
            this.imageFetcher = imageFetcher;
            this.favoriteStatusService = favoriteStatusService;
            this.markAsRecentlyViewed = markAsRecentlyViewed;
            getChildSheetItemCollection = getChildSheets;
        }

        /// <summary>
        /// Calls the given factory first, then resets the favorite status service, on every fetch.
        /// </summary>
        private IPagedCollection<ISheetItem> FetchCollection(Query query, Func<Query, IPagedCollection<ISheetItem>> getSheetItem)
        {
            var sheetCollection = getSheetItem(query);
            favoriteStatusService.Reset();
            return sheetCollection;
        }

        private IObservable<IPagedCollection<ISheetItem>> GetChildSheets(ISheetItem sheetItem)
        {
            // A non-workbook has no children, so it gets an empty collection wrapped as a
            // one-value observable.
            if (!sheetItem.IsWorkbook)
            {
                return Observable.Return(PagedCollection.Empty<ISheetItem>());
            }
            var query = SheetItemQueryHelper.GetQueryForChildSheets((Workbook)sheetItem);

            // The fetch runs when this method is called, not when the observable is subscribed.
            return Observable.Return(FetchCollection(query, getChildSheetItemCollection));
        }

        public ISheetItemCollectionModel GetSheetItems(Query query = null)
        {
            // With a buffer of 1, a late subscriber gets only the most recent collection.
            var pagedCollections = new ReplaySubject<IPagedCollection<ISheetItem>>(1);

            // The first fetch happens before the model is built, so the model's first subscription
            // already has a value.
            pagedCollections.OnNext(FetchCollection(query, getSheetItemCollection));

            return new SheetItemCollectionModel(pagedCollections, layoutAttributes, imageFetcher, favoriteStatusService,
                                                markAsRecentlyViewed,
                                                (cacheFreshness, ct) =>
                                                    {
                                                        // The cacheFreshness argument is not used, so each
                                                        // refresh fetches again with the same query. The new
                                                        // collection replaces the replayed one, and a
                                                        // completed task is returned.
                                                        pagedCollections.OnNext(FetchCollection(query, getSheetItemCollection));
                                                        return Task.FromResult(0);
                                                    }, 
                                                GetChildSheets);
        }
    }
}
