/*
 * Exposes one browsable list of sheet items as a model that hands each concern to an injected
 * collaborator: paged item streams, layout, images through the fetcher's Default and Thumbnail
 * strategies, favorite status, recent marking and refreshing. Optional delegates left null fall
 * back to completed-task defaults, so every call works even with the one-argument constructor.
 * Refresh requests are tracked through a subject that replays the most recent refresh task.
 * Drilling into an item creates a child model that shares layout, images, favorites and recent
 * marking but resolves its children from the item itself.
 */
using Seldavex.Mobile.Domain;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core.Logging;

namespace Seldavex.Mobile.Core
{
	// Contains the pipeline for sheet-item browsing;
	// in the absence of this abstraction, responsibility for orchestrating sheet browsing was
	// spread out over the project.
    public sealed class SheetItemCollectionModel : ISheetItemCollectionModel
    {
        private readonly IObservable<IPagedCollection<ISheetItem>> pagedCollections;
        private readonly ILayoutAttributes layoutAttributes;
        private readonly SheetImageFetcher imageFetcher;
        private readonly IFavoriteStatusService favoriteStatusService;
        private readonly Func<ISheetItem, CancellationToken, Task> markAsRecent;
        private readonly Func<CacheFreshness, CancellationToken, Task> refresh;
        private readonly ISubject<Task> refreshTasksSubject;
        private readonly Func<ISheetItem, IObservable<IPagedCollection<ISheetItem>>> getChildSheets;

        /// <summary>
        /// Uses thumbnail layout, an image fetcher built on the null strategy and the null favorite
        /// service; no refresh, recent marking or child lookup is wired in.
        /// </summary>
        public SheetItemCollectionModel(IObservable<IPagedCollection<ISheetItem>> pagedCollections)
            : this(pagedCollections, StandardLayoutAttributes.ForThumbnailImages,
                new SheetImageFetcher(NullImageFetchingStrategy<ISheetItem>.Singleton),
                NullFavoriteStatusService.Singleton)
        {
        }

        public SheetItemCollectionModel(IObservable<IPagedCollection<ISheetItem>> pagedCollections,
            ILayoutAttributes layoutAttributes,
            SheetImageFetcher imageFetcher,
            IFavoriteStatusService favoriteStatusService,
            Func<ISheetItem, CancellationToken, Task> markAsRecent = null,
            Func<CacheFreshness, CancellationToken, Task> refresh = null,
            Func<ISheetItem, IObservable<IPagedCollection<ISheetItem>>> getChildSheets = null)
        {
            if (pagedCollections == null)
            {
                throw new ArgumentNullException(nameof(pagedCollections));
            }
            if (layoutAttributes == null)
            {
                throw new ArgumentNullException(nameof(layoutAttributes));
            }
            if (imageFetcher == null)
            {
                throw new ArgumentNullException(nameof(imageFetcher));
            }
            if (favoriteStatusService == null)
            {
                throw new ArgumentNullException(nameof(favoriteStatusService));
            }

            this.pagedCollections = pagedCollections;
            this.layoutAttributes = layoutAttributes;
            this.imageFetcher = imageFetcher;
            this.favoriteStatusService = favoriteStatusService;
            this.markAsRecent = markAsRecent ?? NullMarkAsRecent;
            this.refresh = refresh ?? NullRefresh;
            this.getChildSheets = getChildSheets ?? NullGetChildSheets;           

            // Replaying one value means a subscriber to RefreshTasks always receives the latest
            // refresh task at once. Seeding the subject with a completed task means a subscriber
            // arriving before any refresh sees nothing pending.
            refreshTasksSubject = new ReplaySubject<Task>(1);
            refreshTasksSubject.OnNext(Task.FromResult(Unit.Default));
        }

        /// <summary>
        /// These defaults are used when the matching delegate was not supplied, so callers never
        /// need to check the delegates for null.
        /// </summary>
        private static Task NullMarkAsRecent(ISheetItem item, CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        private static Task NullRefresh(CacheFreshness cacheFreshness, CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        private static IObservable<IPagedCollection<ISheetItem>> NullGetChildSheets(ISheetItem sheetItem)
        {
            IReadOnlyList<ISheetItem> sheets; 
            // Items reporting IsWorkbook must be Workbook instances, or the cast throws. A plain
            // sheet has no children and yields an empty collection, emitted once before the
            // sequence completes.
            if (sheetItem.IsWorkbook)
            {
                sheets = ((Workbook)sheetItem).Sheets;
            }
            else
            {
                sheets = new ISheetItem[0];
            }

            return Observable.Return(sheets.ToDeferredPagedCollection());
        }

        /// <summary>
        /// The source is returned as given, with no caching or sharing, so each subscriber
        /// subscribes to it directly.
        /// </summary>
        public IObservable<IPagedCollection<ISheetItem>> Items => pagedCollections;

        public ILayoutAttributes LayoutAttributes => layoutAttributes;

        public Task<IImage> GetImage(ISheetItem item, CancellationToken cancellationToken, CacheFreshness cacheFreshness)
        {
            return imageFetcher.Default.GetImage(item, cancellationToken, cacheFreshness);
        }

        public IImage GetCachedImage(ISheetItem item)
        {
            return imageFetcher.Default.GetCachedImage(item);
        }

        public Task<IImage> GetThumbnailImage(ISheetItem item, CancellationToken cancellationToken, CacheFreshness cacheFreshness)
        {
            return imageFetcher.Thumbnail.GetImage(item, cancellationToken, cacheFreshness);
        }

        public IImage GetCachedThumbnailImage(ISheetItem item)
        {
            return imageFetcher.Thumbnail.GetCachedImage(item);
        }

        public Task<bool> GetFavoriteStatus(ISheetItem item, CancellationToken cancellationToken)
        {
            return favoriteStatusService.GetFavoriteStatus(item, cancellationToken);
        }

        public Task SetFavoriteStatus(ISheetItem item, bool isFavorite, CancellationToken cancellationToken)
        {
            return favoriteStatusService.SetFavoriteStatus(item, isFavorite, cancellationToken);
        }

        public Task MarkAsRecentlyViewed(ISheetItem item, CancellationToken cancellationToken)
        {
            return markAsRecent(item, cancellationToken);
        }

        // Each refresh task is published into a subject so that observers of RefreshTasks
        // can track the outstanding refreshes.
        public Task RequestRefresh(CancellationToken cancellationToken, CacheFreshness cacheFreshness)
        {
            var task = SafeRequestRefresh(cancellationToken, cacheFreshness);
            // The task is published before it finishes, so observers see a refresh as soon as it
            // starts and can await it themselves.
            refreshTasksSubject.OnNext(task);
            return task;
        }

        public IObservable<Task> RefreshTasks => refreshTasksSubject.AsObservable();

        public ISheetItemCollectionModel GetChildSheets(ISheetItem sheetItem)
        {
            if (sheetItem == null)
            {
                throw new ArgumentNullException(nameof(sheetItem));
            }

            // The child model gets no refresh or child-lookup delegate, so it uses NullRefresh and
            // NullGetChildSheets. Refreshing it does nothing, and a workbook's children come from
            // its Sheets list.
            return new SheetItemCollectionModel(getChildSheets(sheetItem), layoutAttributes, imageFetcher, favoriteStatusService, markAsRecent);
        }

        private async Task SafeRequestRefresh(CancellationToken cancellationToken, CacheFreshness cacheFreshness)
        {
            try
            {
                await refresh(cacheFreshness, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown without logging, so only real failures reach the error
                // log. In both cases the returned task ends faulted or cancelled for anyone
                // awaiting it.
                throw;
            }
            catch (Exception e)
            {
                Logger.Instance.Log(typeof(SheetItemCollectionModel).FullName, LogLevel.Error, "RequestRefresh",
                    "Exception: {0}", e);
                throw;
            }
        }
    }
}
