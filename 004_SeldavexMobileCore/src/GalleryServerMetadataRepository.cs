/*
 * Serves the gallery workbook data as sheet item collections. Favorite, recent and plain sheet
 * item requests all return the same model, built from GalleryPortalServerData.Workbooks as a
 * single page. Images and favorite status come from the injected strategy and service, and the
 * query argument is never used. Filters, field values and image-cache notifications are not
 * provided.
 */
namespace Seldavex.Mobile.Core
{
    using System;
    using System.Reactive.Linq;
    using System.Threading.Tasks;

    using Seldavex.Mobile.Domain;

    public sealed class GalleryServerMetadataRepository : IServerMetadataRepository, IFieldValuesRepository
    {
        private readonly GalleryPortalServerData serverMetadata;
        private readonly IImageFetchingStrategy<ISheetItem> imageFetchingStrategy;
        private readonly IFavoriteStatusService favoriteStatusService;

        /// <summary>
        /// Without an explicit strategy and service, the null singletons are used for images and
        /// favorite status.
        /// </summary>
        public GalleryServerMetadataRepository(GalleryPortalServerData data) : this(data, NullImageFetchingStrategy<ISheetItem>.Singleton, NullFavoriteStatusService.Singleton)
        {
        }

        public GalleryServerMetadataRepository(GalleryPortalServerData data, 
            IImageFetchingStrategy<ISheetItem> imageFetchingStrategy,
            IFavoriteStatusService favoriteStatusService)
        {
            this.serverMetadata = data;
            this.imageFetchingStrategy = imageFetchingStrategy;
            this.favoriteStatusService = favoriteStatusService;
        }

        /// <summary>
        /// An empty sequence, so subscribers complete without receiving any sheet id.
        /// </summary>
        public IObservable<string> SheetImageCacheUpdated => Observable.Empty<string>();

        public ISheetItemCollectionModel GetSheetItems(Query query = null)
        {
            return GetFavoriteSheetItems(query);
        }

        public ISheetItemCollectionModel GetFavoriteSheetItems(Query query = null)
        {
            var pagedcollection = new PagedCollection<Workbook>(async (index, token) =>
            {
                // The page index is ignored, and every workbook comes back in one page. Task.Run
                // moves the first, blocking JSON read off the calling thread.
                return Page.Create(await Task.Run(() => this.serverMetadata.Workbooks, token), true);
            });

            return new SheetItemCollectionModel(Observable.Return(pagedcollection), StandardLayoutAttributes.ForGallery, 
                new SheetImageFetcher(this.imageFetchingStrategy), this.favoriteStatusService);
        }

        public ISheetItemCollectionModel GetRecentSheetItems(Query query = null)
        {
            return GetFavoriteSheetItems(query);
        }

        public IPagedCollection<FieldValue> GetFieldValues(SheetItemSet sheetItemSet, FieldIdentifier fieldIdentifier, Query countFilter, string labelMatchText)
        {
            return PagedCollection.Empty<FieldValue>();
        }

        public bool SupportsFilters { get { return false; } }
        public bool SupportsUnifiedApi { get { return false; } }
    }
}
