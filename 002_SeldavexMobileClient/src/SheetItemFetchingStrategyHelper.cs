/*
 * Builds delegates that turn a query into a paged collection of sheet items. The merged variant
 * fetches sheets, workbooks or both, depending on the item type found in the query. When both are
 * needed, it merges the two page streams in the order given by a comparer derived from the
 * normalized query. The other variants wrap a single fetch function. Where a page number is passed
 * on, it is one higher than the collection's index, so index 0 requests page 1.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    public static class SheetItemFetchingStrategyHelper
    {
        /// <summary>
        /// Page size used by the merge when sheets and workbooks are combined.
        /// </summary>
        private const int SheetItemPageSize = 100;

        public static Func<Query, IPagedCollection<ISheetItem>> CreateMergedPagedCollectionFetcher(
            Func<Query, int, CancellationToken, Task<ItemPage<Sheet>>> getSheets, 
            Func<Query, int, CancellationToken, Task<ItemPage<Workbook>>> getWorkbooks
        )
        {
            if (getSheets == null)
            {
                throw new ArgumentNullException("getSheets");
            }

            if (getWorkbooks == null)
            {
                throw new ArgumentNullException("getWorkbooks");
            }

            return (Query query) =>
            {
                // The normalized query drives fetching and ordering, while the item type is read
                // from the query as passed in.
                Query normalizedQuery = SheetItemQueryHelper.NormalizeQuery(query);
                IComparer<ISheetItem> comparer = SheetItemQueryHelper.GetComparer(normalizedQuery);
                SheetItemType? type = SheetItemQueryHelper.FindSheetItemType(query);

                // Example: a query with no type fetches both; type Sheet fetches only sheets, and
                // type Workbook only workbooks.
                var fetchSheets = !type.HasValue || type.Value == SheetItemType.Sheet;
                var fetchWorkbooks = !type.HasValue || type.Value == SheetItemType.Workbook;

                IPagedCollection<ISheetItem> sheetsCollection = null;
                if (fetchSheets)
                {
                    sheetsCollection = new PagedCollection<ISheetItem>(
                        getPage: async (page, cancellationToken) =>
                        {
                            return await getSheets(normalizedQuery, (page + 1), cancellationToken).
                                ConfigureAwait(continueOnCapturedContext: false);
                        }
                    );
                }

                IPagedCollection<ISheetItem> workbooksCollection = null;
                if (fetchWorkbooks)
                {
                    workbooksCollection = new PagedCollection<ISheetItem>(
                        getPage: async (page, cancellationToken) =>
                        {
                            return await getWorkbooks(normalizedQuery, (page + 1), cancellationToken).
                                ConfigureAwait(continueOnCapturedContext: false);
                        }
                    );
                }

                IPagedCollection<ISheetItem> sheetItems = null;
                // Merging with the comparer keeps the combined pages in one sort order across both
                // sources.
                if (sheetsCollection != null && workbooksCollection != null)
                {
                    sheetItems = PagedCollection.Merge<ISheetItem>(sheetsCollection, workbooksCollection, SheetItemPageSize, comparer);
                }
                else if (sheetsCollection != null || workbooksCollection != null)
                {
                    sheetItems = sheetsCollection ?? workbooksCollection;
                }
                else
                {
                    // Reached only when the type is neither Sheet nor Workbook, so nothing is
                    // fetched.
                    sheetItems = PagedCollection.Empty<ISheetItem>();
                }

                return sheetItems;
            };
        }

        public static Func<Query, IPagedCollection<ISheetItem>> CreatePagedCollectionFetcher(
            Func<Query, CancellationToken, Task<ItemPage<ISheetItem>>> getSheetItems
        )
        {
            if (getSheetItems == null)
            {
                throw new ArgumentNullException("getSheetItems");
            }

            return (Query query) =>
            {
                return new PagedCollection<ISheetItem>(
                    getPage: async (page, cancellationToken) =>
                    {
                        // The page index is not passed on, so every page request makes the same
                        // call with the same query.
                        return await getSheetItems(query, cancellationToken).
                            ConfigureAwait(continueOnCapturedContext: false);
                    }
                );
            };
        }

        public static Func<Query, IPagedCollection<ISheetItem>> CreatePagedCollectionFetcher(
            Func<Query, int, CancellationToken, Task<ItemPage<Sheet>>> getSheetItems
        )
        {
            if (getSheetItems == null)
            {
                throw new ArgumentNullException("getSheetItems");
            }

            return (Query query) =>
            {
                return new PagedCollection<ISheetItem>(
                    getPage: async (page, cancellationToken) =>
                    {
                        // Uses the same one-based paging as the merged fetcher, but with the query
                        // as passed in, without normalization.
                        return await getSheetItems(query, (page + 1), cancellationToken);
                    }
                );
            };
        }
    }
}
