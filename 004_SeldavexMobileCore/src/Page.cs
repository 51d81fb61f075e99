using System;
using System.Collections.Generic;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Provides factory methods for simple <see cref="IPage{T}"/> implementations.
    /// </summary>
    public static class Page
    {
        /// <summary>
        /// Immutable page holding the list by reference; it does not copy the list.
        /// </summary>
        private sealed class SimplePage<T> : IPage<T>
        {
            public SimplePage(IReadOnlyList<T> items, int pageSize, bool isLastPage)
            {
                if (items == null)
                    throw new ArgumentNullException("items");
                // The item count may be smaller than pageSize, as on a short last page, but never
                // larger; items.Count 7 with pageSize 5 throws.
                if (pageSize < items.Count)
                    throw new ArgumentOutOfRangeException("pageSize");

                this.items = items;
                this.pageSize = pageSize;
                this.isLastPage = isLastPage;
            }

            public bool IsLastPage
            {
                get { return isLastPage; }
            }

            public int PageSize
            {
                get { return pageSize; }
            }

            public IReadOnlyList<T> Items
            {
                get { return items; }
            }

            private readonly IReadOnlyList<T> items;
            private readonly int pageSize;
            private readonly bool isLastPage;
        }

        /// <summary>
        /// Creates an IPage value. The resulting <see cref="IPage{T}.PageSize"/> value is the page size that was used to request
        /// the page, regardless of whether the given <paramref name="items"/> list is smaller, e.g., because the last page was
        /// reached.
        /// </summary>
        /// <typeparam name="T">Element type.</typeparam>
        /// <param name="items">List containing the page members. An exception is thrown if the list's Count value is larger than the
        /// given <paramref name="pageSize"/>.</param>
        /// <param name="pageSize">Requested page size per the "known at load time" expected number of entries in a fully populated page.</param>
        /// <param name="isLastPage">True if this is the last page in the source data collection.</param>
        public static IPage<T> Create<T>(IReadOnlyList<T> items, int pageSize, bool isLastPage)
        {
            // Example: a final page of 3 items requested with size 20 keeps PageSize 20.
            return new SimplePage<T>(items, pageSize, isLastPage);
        }

        /// <summary>
        /// Creates an IPage value. Creates an IPage value with its <see cref="IPage{T}.PageSize"/> value set to the given list's Count entry.
        /// The presumption is that this list contains all the elements in the source collection. To create a page with a list
        /// of entries whose count is less than the actual page size (e.g., because the source ran out of entries) use <see cref="Create"/>.
        /// </summary>
        /// <typeparam name="T">Element type.</typeparam>        
        /// <param name="items">List containing the page members.</param>
        /// <param name="isLastPage">Optional parameter indicating whether this is the last page in the source data collection. Defaults to <code>true</code>.</param>
        public static IPage<T> Create<T>(IReadOnlyList<T> items, bool isLastPage = true)
        {
            // Checked here as well because items.Count is read before the page constructor runs.
            if (items == null)
                throw new ArgumentNullException("items");

            // pageSize equals the item count, so the size check in the constructor always passes.
            return new SimplePage<T>(items, items.Count, isLastPage);
        }

        /// <summary>
        ///  Creates an IPage value with no items and a page size of zero. Client data loading infrastructure can populate
        ///  a paged collection instance using a placeholder sentinel value created to "fake out" the collection to populate
        ///  and operate as if data were present until the actual page has been loaded.
        /// </summary>
        /// <typeparam name="T">The element type.</typeparam>
        /// <returns>An empty<see cref="IPage{T}"/> value for use as a "Load Is Pending" sentinel.</returns>
        public static IPage<T> Empty<T>()
        {
            // Page size zero with no items passes the size check, and isLastPage true signals
            // there is nothing further to load.
            return new SimplePage<T>(new T[0], 0, isLastPage: true);
        }
    }
}
