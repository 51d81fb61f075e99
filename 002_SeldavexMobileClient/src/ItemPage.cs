/*
 * Immutable page of query results that checks its counts on construction and works out whether it
 * is the final page.
 */
using System.Collections.Generic;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
    public sealed class ItemPage<TItem> : IPage<TItem>
    {
        /// <summary>
        /// Shared empty page with total 0, size 1 and page 1; IsLastPage is true for it, since 0 +
        /// 0 &gt;= 0.
        /// </summary>
        public static readonly ItemPage<TItem> EmptyList = new ItemPage<TItem>(0, 1, 1, new TItem[0]);

        private readonly int totalCount;

        private readonly int pageSize;

        private readonly int pageNumber;

        private IReadOnlyList<TItem> items;

        public ItemPage(int totalCount, int pageSize, int pageNumber, IReadOnlyList<TItem> items)
        {
            if (totalCount < 0)
            {
                throw new System.ArgumentOutOfRangeException("totalCount");
            }

            if (pageSize < 1)
            {
                throw new System.ArgumentOutOfRangeException("pageSize");
            }

            if (pageNumber < 1)
            {
                throw new System.ArgumentOutOfRangeException("pageNumber");
            }

            if (items == null)
            {
                throw new System.ArgumentNullException("items");
            }

            // An empty list is allowed; only a list longer than pageSize is rejected.
            if (items.Count > pageSize)
            {
                throw new System.ArgumentOutOfRangeException("items", items.Count, "Number of items exceeds page size");
            }

            this.totalCount = totalCount;
            this.pageSize = pageSize;
            this.pageNumber = pageNumber;
            this.items = items;
        }

        #region IPage implementation

        public int TotalCount => this.totalCount;

        public int PageNumber => this.pageNumber;

        /// <summary>
        /// Counts the items on earlier full pages plus this page's items. Example: page 3, size 20,
        /// 15 items, total 55 gives 40 + 15 = 55, so the result is true. checked raises
        /// OverflowException instead of wrapping.
        /// </summary>
        public bool IsLastPage => checked(((this.PageNumber - 1) * this.PageSize) + this.items.Count) >= this.TotalCount;

        public int PageSize => this.pageSize;

        public IReadOnlyList<TItem> Items => this.items;

        #endregion
    }
}
