/*
 * Answers and records whether a given sheet item is marked favorite.
 */
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    public interface IFavoriteIdentifierList
    {
        bool IsFavorite(ISheetItem sheetItem);
        void SetFavoriteStatus(ISheetItem sheetItem, bool isFavorite);
    }
}
