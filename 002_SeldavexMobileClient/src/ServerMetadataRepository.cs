/*
 * Routes metadata requests to injected collaborators. The favorite, recent and all sheet item
 * lists each come from their own fetching strategy, and field values plus the two capability flags
 * come from the field values repository. Apart from these references and the cache-updated stream,
 * the class keeps no state, so its results are those of the objects passed in.
 */
using System;
using System.Reactive.Linq;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    //
    // A repository of metadata for assets on a Seldavex Server instance.  Sheet items are retrieved through the fetching
    // strategies, and field values through the field values repository, as specified in the constructor.
    //
    public sealed class ServerMetadataRepository : IServerMetadataRepository, IFieldValuesRepository
    {
        /// <summary>
        /// Every collaborator argument is required; only sheetImageCacheUpdated may be omitted.
        /// </summary>
        public ServerMetadataRepository(ISheetItemFetchingStrategy favoriteSheetItemFetchingStrategy,
                                        ISheetItemFetchingStrategy recentSheetItemFetchingStrategy,
                                        ISheetItemFetchingStrategy allSheetItemFetchingStrategy,                                       
                                        IFieldValuesRepository fieldValuesRepository,
                                        IObservable<string> sheetImageCacheUpdated = null)
        {
            if (favoriteSheetItemFetchingStrategy == null)
                throw new ArgumentNullException(nameof(favoriteSheetItemFetchingStrategy));
            if (recentSheetItemFetchingStrategy == null)
                throw new ArgumentNullException(nameof(recentSheetItemFetchingStrategy));
            if (allSheetItemFetchingStrategy == null)
                throw new ArgumentNullException(nameof(allSheetItemFetchingStrategy));
            if (fieldValuesRepository == null)
                throw new ArgumentNullException(nameof(fieldValuesRepository));
            // Substituting Observable.Empty keeps SheetImageCacheUpdated non-null, so subscribers
            // need no null check; they get an immediate completion with no values.
            if (sheetImageCacheUpdated == null)
            {
                sheetImageCacheUpdated = Observable.Empty<string>();
            }

            this.favoriteSheetItemFetchingStrategy = favoriteSheetItemFetchingStrategy;
            this.recentSheetItemFetchingStrategy = recentSheetItemFetchingStrategy;
            this.allSheetItemFetchingStrategy = allSheetItemFetchingStrategy;
            this.fieldValuesRepository = fieldValuesRepository;

            SheetImageCacheUpdated = sheetImageCacheUpdated;
        }


        public IObservable<string> SheetImageCacheUpdated { get; }

        /// <summary>
        /// The query, including a null one, goes unchanged to the strategy for all sheet items; the
        /// three getters differ only in which strategy they call.
        /// </summary>
        public ISheetItemCollectionModel GetSheetItems(Query query = null)
        {
            return allSheetItemFetchingStrategy.GetSheetItems(query);
        }

        public ISheetItemCollectionModel GetFavoriteSheetItems(Query query = null)
        {
            return favoriteSheetItemFetchingStrategy.GetSheetItems(query);
        }

        public ISheetItemCollectionModel GetRecentSheetItems(Query query = null)
        {
            return recentSheetItemFetchingStrategy.GetSheetItems(query);
        }

        /// <summary>
        /// No argument is checked here; each goes unchanged to the wrapped repository.
        /// </summary>
        public IPagedCollection<FieldValue> GetFieldValues(SheetItemSet collectionType, FieldIdentifier fieldIdentifier, Query countFilter, string labelMatchText)
        {
            return fieldValuesRepository.GetFieldValues(collectionType, fieldIdentifier, countFilter, labelMatchText);
        }

        /// <summary>
        /// Both capability flags are read from the field values repository on each access rather
        /// than captured at construction.
        /// </summary>
        public bool SupportsFilters
        {
            get { return fieldValuesRepository.SupportsFilters; }
        }

        public bool SupportsUnifiedApi
        {
            get { return fieldValuesRepository.SupportsUnifiedApi; }
        }

        private readonly ISheetItemFetchingStrategy favoriteSheetItemFetchingStrategy;
        private readonly ISheetItemFetchingStrategy recentSheetItemFetchingStrategy;
        private readonly ISheetItemFetchingStrategy allSheetItemFetchingStrategy;
        private readonly IFieldValuesRepository fieldValuesRepository;
    }
}
