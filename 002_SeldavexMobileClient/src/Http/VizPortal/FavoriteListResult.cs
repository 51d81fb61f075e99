/*
 * Holds one page of favorites with its total count and more-items flag, and FavoriteListResponse
 * wraps it as Result. Server errors are checked before any field is set.
 */
using System.Collections.Generic;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class FavoriteListResult
    {
        readonly int totalCount;
        readonly bool moreItems;
        private FavoriteListItem[] favorites;

        public FavoriteListResult(int totalCount, bool moreItems, FavoriteListItem[] favorites, Error[] errors = null)
        {
            // Uses the default mapper, so any error throws a VizPortalException with code value 0
            // and no result is built.
            errors.ThrowIfPopulated();
            this.totalCount = totalCount;
            this.moreItems = moreItems;
            this.favorites = favorites;
        }

        public int TotalCount => totalCount;
        public bool MoreItems => moreItems;
        public IReadOnlyList<FavoriteListItem> Favorites => favorites;
    }

    public sealed class FavoriteListResponse
    {
        readonly FavoriteListResult result;

        public FavoriteListResponse(FavoriteListResult result)
        {
            this.result = result;
        }

        public FavoriteListResult Result => result;
    }
}
