/*
 * Holds one page of users with the total count and whether more pages follow; any server errors go
 * to ThrowIfPopulated before fields are stored, and UserItems exposes the given array as is.
 */
using System.Collections.Generic;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class UserPageResult
    {
        private readonly int totalCount;
        private readonly bool moreItems;
        private UserItem[] users;

        public UserPageResult(int totalCount, bool moreItems, UserItem[] users, Error[] errors = null)
        {
            errors.ThrowIfPopulated();
            this.totalCount = totalCount;
            this.moreItems = moreItems;
            this.users = users;
        }

        public int TotalCount => totalCount;
        public bool MoreItems => moreItems;
        public IReadOnlyList<UserItem> UserItems => users;
    }
}
