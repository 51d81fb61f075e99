/*
 * Read-only metadata repository backed by SlimGalleryPortalServerData. It answers all, favorite
 * and recent sheet requests with the same full workbook list. It supports no filters, returns no
 * field values and never reports image cache updates.
 */
using System;
using System.Threading.Tasks;
using Seldavex.Mobile.Domain;
using System.Reactive.Linq;

namespace Seldavex.Mobile.Core
{
    public sealed class SlimGalleryServerMetadataRepository : IServerMetadataRepository, IFieldValuesRepository
    {
        private readonly SlimGalleryPortalServerData serverMetadata;
        private readonly IImageFetchingStrategy<ISheetItem> imageFetchingStrategy;
        private readonly IFavoriteStatusService favoriteStatusService;

        /// <summary>
        /// Uses the null image strategy and the null favorite status service.
        /// </summary>
        public SlimGalleryServerMetadataRepository(SlimGalleryPortalServerData data) :
            this(data, NullImageFetchingStrategy<ISheetItem>.Singleton, NullFavoriteStatusService.Singleton)
        {
        }

        public SlimGalleryServerMetadataRepository(
            SlimGalleryPortalServerData serverMetadata,
            IImageFetchingStrategy<ISheetItem> imageFetchingStrategy,
            IFavoriteStatusService favoriteStatusService)
        {
            this.serverMetadata = serverMetadata;
            this.imageFetchingStrategy = imageFetchingStrategy;
            this.favoriteStatusService = favoriteStatusService;
        }

        /// <summary>
        /// Completes at once without ever emitting.
        /// </summary>
        public IObservable<string> SheetImageCacheUpdated { get { return Observable.Empty<string>(); } }

        public ISheetItemCollectionModel GetSheetItems(Query query = null)
        {
            // All sheet items are the same list as favorites.
            return this.GetFavoriteSheetItems(query);
        }

        public ISheetItemCollectionModel GetFavoriteSheetItems(Query query = null) // query is ignored
        {
            // Every page request ignores its index and token and receives the whole cached
            // workbook list, so the file is read at most once across all calls.
            return new SheetItemCollectionModel(
                Observable.Return<IPagedCollection<Workbook>>(
                    new PagedCollection<Workbook>(
                        async (index, token) => 
                        Page.Create(await this.serverMetadata.GetWorkbooks().ConfigureAwait(false), true))),
                StandardLayoutAttributes.ForGallery,
                new SheetImageFetcher(this.imageFetchingStrategy),
                this.favoriteStatusService);
        }

        public ISheetItemCollectionModel GetRecentSheetItems(Query query = null)
        {
            // Recent items are the same list as favorites.
            return this.GetFavoriteSheetItems(query);
        }

        /// <summary>
        /// Every argument is ignored.
        /// </summary>
        public IPagedCollection<FieldValue> GetFieldValues(SheetItemSet sheetItemSet, FieldIdentifier fieldIdentifier, Query countFilter, string labelMatchText)
        {
            // return a empty collection if called
            return PagedCollection.Empty<FieldValue>();
        }

        /// <summary>
        /// Both capabilities are reported as unsupported.
        /// </summary>
        public bool SupportsFilters { get { return false; } }
        public bool SupportsUnifiedApi { get { return false; } }
    }
}
