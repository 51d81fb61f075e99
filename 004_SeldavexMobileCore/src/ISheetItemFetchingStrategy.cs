/*
 * Returns a sheet item collection model for a query, defaulting to default(Query).
 */
using Seldavex.Mobile.Domain;


namespace Seldavex.Mobile.Core
{
    public interface ISheetItemFetchingStrategy
    {
        ISheetItemCollectionModel GetSheetItems (Query query = default (Query));
    }
}
