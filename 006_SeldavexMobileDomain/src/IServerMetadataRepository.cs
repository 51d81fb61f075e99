/*
 * Adds to field-value access three sheet item queries (all, favorite and recent), each taking an
 * optional query, and a stream of image-cache updates.
 */
using System;

namespace Seldavex.Mobile.Domain
{
    public interface IServerMetadataRepository : IFieldValuesRepository
    {
        ISheetItemCollectionModel GetSheetItems(Query query = null);
        ISheetItemCollectionModel GetFavoriteSheetItems(Query query = null);
        ISheetItemCollectionModel GetRecentSheetItems(Query query = null);

        IObservable<string> SheetImageCacheUpdated { get; }
    }
}
