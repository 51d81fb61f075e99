using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Provides some handy extension methods for working with <see cref="IPagedCollection{T}"/> objects.
    /// </summary>
    public static class PagedCollection
    {
        /// <summary>
        /// Converts a given <see cref="IReadOnlyList{T}" /> into an <see cref="IPagedCollection{T}" /> wrapper that 
        /// pretends to be lazy. It doesn't really lazily fetch data in separate operations, but acts as if it does.
        /// </summary>
        /// <typeparam name="T">The desired item type.</typeparam>
        /// <param name="source">A given <see cref="IReadOnlyList{T}" /> to be used as the source of items for the 
        /// resultant <see cref="IPagedCollection{T}"/>.</param>
        /// <returns>An <see cref="IPagedCollection{T}" /> that uses the given <paramref name="source" /> 
        /// <see cref="IReadOnlyList{T}" /> as its source of items.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown if <paramref name="source"/> is <c>null</c>.</exception>
        public static IPagedCollection<T> ToDeferredPagedCollection<T>(this IReadOnlyList<T> source)
        {
            if (source == null)
            {
                // Guard
                throw new ArgumentNullException(nameof(source));
            }

            // The generator serves only page 0, and that one page holds the whole list and is
            // marked as the last page.
            return new PagedCollection<T>(
                (pageNumber, cancellationToken) =>
                {
                    if (pageNumber != 0)
                    {
                        // Any later page number is out of range because page 0 already reported
                        // the end.
                        throw new ArgumentOutOfRangeException(nameof(pageNumber), pageNumber, "Invalid page number");
                    }

                    return Task.FromResult(Page.Create(source, true));
                });
        }

        /// <summary>
        /// Converts a given <see cref="IReadOnlyList{T}" /> into an <see cref="IPagedCollection{T}" /> wrapper. 
        /// There's no true lazy fetching of data, so all of the data is available when this method returns.
        /// </summary>
        /// <typeparam name="T">The desired item type.</typeparam>
        /// <param name="source">A given <see cref="IReadOnlyList{T}" /> to be used as the source of items for the 
        /// resultant <see cref="IPagedCollection{T}"/>.</param>
        /// <returns>An <see cref="IPagedCollection{T}" /> that uses the given <paramref name="source" /> 
        /// <see cref="IReadOnlyList{T}" /> as its source of items.</returns>
        public static IPagedCollection<T> ToPagedCollection<T>(this IReadOnlyList<T> source)
        {
            return new ListWrapperPagedCollection<T>(source);
        }

        /// <summary>
        /// Returns an empty <see cref="IPagedCollection{T}" />. This is convenient if you're dealing with
        /// an operation that returns an <see cref="IPagedCollection{T}" /> on success, but you just want to
        /// return some sort of useless placeholder from that method when it fails.
        /// </summary>
        /// <typeparam name="T">The desired item type.</typeparam>
        /// <returns>An empty <see cref="IPagedCollection{T}" />.</returns>
        public static IPagedCollection<T> Empty<T>()
        {
            return new ListWrapperPagedCollection<T>(new T[0]);
        }

        /// <summary>
        /// Makes a best effort to load a page that includes the item at the given <paramref name="index" /> in the given
        /// <paramref name="pagedCollection" />. Note that is <see cref="IPagedCollection{T}" /> is implement in a lazy 
        /// manner (e.g. <see cref="NetworkedPagedCollection{TSource,TResult}"/>), this call will result in the actual 
        /// loading of 1 or more pages of data. This method may refer to the <see cref="IPagedCollection{T}.HasMorePages" />
        /// property to decide whether to keep calling <see cref="IPagedCollection{T}.FetchNextPage" />, or it may even
        /// call the <see cref="IPagedCollection{T}.Count" /> property.
        /// </summary>
        /// <typeparam name="T">The desired item type.</typeparam>
        /// <param name="pagedCollection">A given <see cref="IPagedCollection{T}" /> to load pages of items from.</param>
        /// <param name="index">The index of an item that will be checked for in the resulting <paramref name="pagedCollection" />.</param>
        /// <param name="cancellationToken">A cancellation token if a caller wants to stop the operation.</param>
        /// <returns>
        /// <c>true</c> if the item at the given <paramref name="index"/> was available in the <paramref name="pagedCollection" />
        /// after loading more pages, or <c>false</c> if the item was not available or loading did not succeed for some reason.
        /// </returns>
        public static async Task<bool> TryLoadPageForItem<T>(this IPagedCollection<T> pagedCollection, int index, CancellationToken cancellationToken)
        {
            if (pagedCollection == null)
            {
                // Guard
                throw new ArgumentNullException(nameof(pagedCollection));
            }

            if (index < 0)
            {
                // Guard
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            // Pages are fetched one at a time until the index is inside Count or the collection
            // reports no more pages; index 12 with pages of 5 needs three loaded pages.
            while (index >= pagedCollection.Count && pagedCollection.HasMorePages)
            {
                await pagedCollection.FetchNextPage(cancellationToken);
            }

            // Count is read again after fetching, so the answer reflects every page loaded above,
            // and false means the collection ended before the index.
            return index < pagedCollection.Count;
        }

        /// <summary>
        /// Returns an <see cref="IPagedCollection{T}" /> that never has any data. It will forever be empty and
        /// has no real pages to fetch. The result of attempting to fetch additional pages is in indicated via a
        /// <see cref="System.Threading.Tasks.Task" />.
        /// </summary>
        /// <typeparam name="T">The desired item type.</typeparam>
        /// <returns>An <see cref="IPagedCollection{T}" /> that never has any data.</returns>
        public static IPagedCollection<T> Never<T>()
        {
            return new NeverPagedCollection<T>();
        }

        /// <summary>
        /// Merges two <see cref="IPagedCollection{T}" />s and returns a single, lazy, <see cref="IPagedCollection{T}" />
        /// of items. (Initial) attempts at fetching pages of data from the resultant <see cref="IPagedCollection{T}" />
        /// may return fewer than <paramref name="pageSize" /> items in a single page, however, notifications of newly 
        /// available pages will be expressed via the
        /// <see cref="IPagedCollection{T}.PageAdded" /> observable of the resultant <see cref="IPagedCollection{T}" />.
        /// Note that the <paramref name="first" /> and <paramref name="second" /> <see cref="IPagedCollection{T}" />s
        /// are assumed to be sorted so that the <paramref name="comparer" /> would return correct
        /// results when comparing individual items in the <paramref name="first" /> collection and the
        /// <paramref name="second" /> collection. Further, the <paramref name="comparer" /> must return results
        /// that would also respect the sort order of the each collection, as sorted when fetching from the API.
        /// </summary>
        /// <typeparam name="T">The desired item type.</typeparam>
        /// <param name="first">The first <see cref="IPagedCollection{T}" /> to merge.</param>
        /// <param name="second">The second <see cref="IPagedCollection{T}" /> to merge.</param>
        /// <param name="pageSize">The intended size of pages for the merged <see cref="IPagedCollection{T}"/>.</param>
        /// <param name="comparer">An <see cref="IComparer{T}" /> that will be used to merge items from the 
        /// <paramref name="first" /> and <paramref name="second" /> <see cref="IPagedCollection{T}" />s.</param>
        /// <returns>An <see cref="IPagedCollection{T}" /> that contains all items from the <paramref name="first" />
        /// and <paramref name="second" /> <see cref="IPagedCollection{T}" />s, but in a sorted order.</returns>
        public static IPagedCollection<T> Merge<T>(
            this IPagedCollection<T> first,
            IPagedCollection<T> second,
            int pageSize,
            IComparer<T> comparer)
        {
            if (first == null)
            {
                throw new ArgumentNullException(nameof(first));
            }

            if (second == null)
            {
                throw new ArgumentNullException(nameof(second));
            }

            if (pageSize < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(pageSize), pageSize, "Argument must be greater than zero.");
            }

            if (comparer == null)
            {
                throw new ArgumentNullException(nameof(comparer));
            }

            // Create a PageMerger as the page generator for a PagedCollection<T> wrapper
            var pageMerger = new PageMerger<T>(first, second, pageSize, comparer);
            var result = new PagedCollection<T>(pageMerger.GetPage);

            return result;
        }

        /// <summary>
        /// Merges two <see cref="IPagedCollection{FieldValue}" />s of <see cref="FieldValue"/>s and returns a single, 
        /// lazy, <see cref="IPagedCollection{FieldValue}" /> of items. (Initial) attempts at fetching pages of data
        /// from the resultant <see cref="IPagedCollection{T}" /> may return fewer than <paramref name="pageSize" /> items 
        /// in a single page, however, notifications of newly available pages will be expressed via the
        /// <see cref="IPagedCollection{T}.PageAdded" /> observable of the resultant <see cref="IPagedCollection{T}" />.
        /// </summary>
        /// <param name="pagedCollection">An <see cref="IPagedCollection{FieldValue}" /> to coalesce.</param>
        /// <param name="pageSize">The intended size of pages for the merged <see cref="IPagedCollection{T}"/>.</param>
        /// <param name="comparer">An <see cref="IEqualityComparer{FieldValue}" /> that will be used to determine if
        /// two items from the <paramref name="pagedCollection" /> should be collapsed into a single item.</param>
        /// <returns>An <see cref="IPagedCollection{FieldValue}" /> that contains all <see cref="FieldValue"/>s
        /// form the <paramref name="pagedCollection" />, merging <see cref="FieldValue"/>s with the same
        /// <see cref="FieldValue.Value"/> value such that their counts are summed.</returns>
        public static IPagedCollection<FieldValue> Coalesce(
            this IPagedCollection<FieldValue> pagedCollection,
            int pageSize,
            IEqualityComparer<FieldValue> comparer)
        {
            if (pagedCollection == null)
            {
                throw new ArgumentNullException(nameof(pagedCollection));
            }

            if (pageSize < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(pageSize), pageSize, "Argument must be greater than zero.");
            }

            if (comparer == null)
            {
                throw new ArgumentNullException(nameof(comparer));
            }

            var pageCoalesce = new PageCoalesce(pagedCollection, pageSize, comparer);
            var result = new PagedCollection<FieldValue>(pageCoalesce.GetPage);

            return result;
        }

        /// <summary>
        /// An empty collection that always claims to have more pages, while every fetch ends
        /// cancelled, so callers waiting for data never get any.
        /// </summary>
        private sealed class NeverPagedCollection<T> : IPagedCollection<T>
        {
            private readonly IObservable<PageAddedEventArgs> pageAddedObservable = Observable.Never<PageAddedEventArgs>();

            public NeverPagedCollection() { }

            public Task<int> FetchNextPage(CancellationToken cancellationToken)
            {
                // Return cancelled task.
                var tcs = new TaskCompletionSource<int>();
                // The task is cancelled instead of faulted, so awaiting it throws an
                // OperationCanceledException.
                tcs.SetCanceled();
                return tcs.Task;
            }

            public void Dispose()
            {
            }

            public int Count => 0;

            public T this[int index] => throw new ArgumentOutOfRangeException(nameof(index));

            /// <summary>
            /// Always true, so loops such as TryLoadPageForItem will keep calling FetchNextPage and
            /// see the cancellation.
            /// </summary>
            public bool HasMorePages => true;

            public IObservable<PageAddedEventArgs> PageAdded => this.pageAddedObservable;
        }

        /// <summary>
        /// Builds merged pages one at a time from two sorted sources, keeping the next unread index
        /// of each between calls.
        /// </summary>
        private sealed class PageMerger<T>
        {
            private readonly IPagedCollection<T> firstPagedCollection;
            private readonly IPagedCollection<T> secondPagedCollection;
            private readonly int pageSize;
            private readonly IComparer<T> comparer;
            private int currentPageNumber = 0;
            private int firstItemIndex = 0;
            private int secondItemIndex = 0;
            
            public PageMerger(
                IPagedCollection<T> firstPagedCollection,
                IPagedCollection<T> secondPagedCollection,
                int pageSize,
                IComparer<T> comparer)
            {
                this.firstPagedCollection = firstPagedCollection;
                this.secondPagedCollection = secondPagedCollection;
                this.pageSize = pageSize;
                this.comparer = comparer;
            }

            private static async Task<int> FillListFromPagedCollection(
                IList<T> list,
                IPagedCollection<T> pagedCollection,
                int startIndex, 
                int maxCopyCount,
                CancellationToken cancellationToken)
            {
                if (maxCopyCount > 0)
                {
                    // We want the current item AND everything started on maxCopyCount - 1 items after it.
                    var desiredEndingItemIndex = checked(startIndex + (maxCopyCount - 1));

                    // When startIndex is already past the loaded items no pages are fetched here
                    // and 0 is returned, so the caller's index does not move.
                    if (startIndex < pagedCollection.Count)
                    {
                        // Second, attempt to load pages including and ending after the current item
                        // (desiredEndingItemIndex will be immediately after the last item fetched
                        // when no more pages are available).
                        var present = await pagedCollection.TryLoadPageForItem(
                            desiredEndingItemIndex, cancellationToken);

                        // The loaded range ended early, so the copy stops at the last loaded item;
                        // with Count 6, startIndex 5 and maxCopyCount 3, only index 5 is copied
                        // and 1 is returned.
                        if (!present)
                        {
                            // Must have reached the end (Count should have been re-evaluated
                            // to reflect at least the original count).
                            desiredEndingItemIndex = pagedCollection.Count - 1;
                        }

                        // Now copy from 'start' to 'end' of the items in the pagedCollection
                        // to the list (which can never be a PagedCollection<T>). propably better way to
                        // do this, but just do simple copy loop, because CopyTo might not exist
                        // if the source actually DOES point to IPagedCollection<T>.
                        for (var index = startIndex; index <= desiredEndingItemIndex; index++)
                        {
                            list.Add(pagedCollection[index]);
                        }

                        // The returned count is what the caller adds to its index, so it must
                        // match exactly the number of items appended to the list.
                        return checked(desiredEndingItemIndex - startIndex + 1);
                    }
                }

                return 0;
            }

            /// <summary>
            /// Returns a Task to create a page of items comparing the ascending sorted items from the
            /// firstPagedCollection and secondPagedCollection.
            /// </summary>
            public async Task<IPage<T>> GetPage(int pageNumber, CancellationToken cancellationToken)
            {
                // Pages can only be produced strictly in order, because the merge keeps its
                // position in both sources between calls; asking for any page other than the next
                // one throws.
                if (pageNumber != this.currentPageNumber)
                {
                    throw new ArgumentOutOfRangeException(nameof(pageNumber));
                }

                cancellationToken.ThrowIfCancellationRequested();

                // For simplicity, we want to try to have pageSize items to pass
                // to Page<T>.Create at the end. Simpler implementation not worrying
                // about having MORE than pageSize items available.
                var currentMergedPage = new List<T>(this.pageSize);
                var first = this.firstItemIndex;
                var second = this.secondItemIndex;

                // First trying to ensure we at least have 1 item on each page.
                // If not, we will short circuit the loop later.
                var first_present = await this.firstPagedCollection.TryLoadPageForItem(first, cancellationToken);
                // Both sources are probed before the loop so that the comparison branch only ever
                // reads indexes already known to be loaded.
                var second_present = await this.secondPagedCollection.TryLoadPageForItem(second, cancellationToken);

                do
                {
                    if (first_present && second_present)
                    {
                        // Both have values, compare
                        T firstPagedCollectionItem = this.firstPagedCollection[first];
                        T secondPagedCollectionItem = this.secondPagedCollection[second];

                        // Ties take the item from the first collection, so equal items keep
                        // first-before-second order across the merged result.
                        if (comparer.Compare(firstPagedCollectionItem, secondPagedCollectionItem) <= 0)
                        {
                            // First is <= Second, use First
                            currentMergedPage.Add(firstPagedCollectionItem);
                            first += 1;
                            // Only the side that supplied the item is probed again; the other
                            // side's present flag is still valid from its earlier load.
                            first_present = await this.firstPagedCollection.TryLoadPageForItem(
                                first,
                                cancellationToken);

                            continue;
                        }
                        else
                        {
                            // Second is less than First, use Second
                            currentMergedPage.Add(secondPagedCollectionItem);
                            second += 1;
                            second_present = await this.secondPagedCollection.TryLoadPageForItem(
                                second,
                                cancellationToken);

                            continue;
                        }
                    }

                    // If we get to this point, one side or the other is empty.
                    // In some rare cases we could get here just to break immediately
                    // after the loop, but we have to have called TryLoadPageFOrItem
                    // before we could get here.
                    var desiredItemsRemaining = checked(this.pageSize - currentMergedPage.Count);

                    // Firt side is empty, bulk copy Second side remaining from Second possibly fetching
                    // more pages in the process.
                    if (!first_present)
                    {
                        var copyCount = await PagedCollection.PageMerger<T>.FillListFromPagedCollection(
                            currentMergedPage,
                            secondPagedCollection,
                            second,
                            desiredItemsRemaining,
                            cancellationToken);

                        second = checked(second + copyCount);
                    }
                    else
                    {
                        // Second side is empty, bulk copy First side remaining from First possibly fetching
                        // more pages in the process.
                        var copyCount = await PagedCollection.PageMerger<T>.FillListFromPagedCollection(
                            currentMergedPage,
                            firstPagedCollection,
                            first,
                            desiredItemsRemaining,
                            cancellationToken);

                        first = checked(first + copyCount);
                    }

                    // Both flags are cleared so the loop ends after the bulk copy; the next page
                    // starts by probing both sources afresh from the saved indexes.
                    first_present = false;
                    second_present = false;
                }
                while (currentMergedPage.Count < this.pageSize 
                    && (first_present || second_present));

                bool hasMorePages;
                // Once no source can fetch more, whether items remain is decided only by comparing
                // the saved indexes with each source's Count.
                if (this.firstPagedCollection.HasMorePages || this.secondPagedCollection.HasMorePages)
                {
                    // If either has more pages, we know there are more pages (even
                    // though we might not have found/use the next page of items).
                    hasMorePages = true;
                }
                else
                {
                    // It does not have additional pages to fetch, so if either
                    // stopped because of running out of space on the current page,
                    // or running out of items to add, they are not present to
                    // add to this page.
                    first_present = first < this.firstPagedCollection.Count;
                    second_present = second < this.secondPagedCollection.Count;

                    hasMorePages = first_present || second_present;
                }

                // Update internal fetching state.
                this.firstItemIndex = first;
                this.secondItemIndex = second;
                this.currentPageNumber = checked(this.currentPageNumber + 1);

                // A page with fewer than pageSize items is possible, for example when a source has
                // no more pages; the last argument marks the final page.
                return Page.Create(currentMergedPage, pageSize, !hasMorePages);
            }
        }

        /// <summary>
        /// Folds neighbouring equal FieldValues into one entry per pair, paging through the source
        /// in order just as PageMerger does.
        /// </summary>
        private sealed class PageCoalesce
        {
            private readonly IPagedCollection<FieldValue> pagedCollection;
            private readonly int pageSize;
            private readonly IEqualityComparer<FieldValue> comparer;
            private int currentPageNumber = 0;
            private int currentIndex = 0;

            public PageCoalesce(
                IPagedCollection<FieldValue> pagedCollection,
                int pageSize,
                IEqualityComparer<FieldValue> comparer)
            {
                this.pagedCollection = pagedCollection;
                this.pageSize = pageSize;
                this.comparer = comparer;
            }

            /// <summary>
            /// Returns a Task to create a page of items comparing the ascending sorted items from the FieldValue
            /// and merging and sequential FieldValues where the Value is the same.
            /// </summary>
            public async Task<IPage<FieldValue>> GetPage(int pageNumber, CancellationToken cancellationToken)
            {
                // Pages must be requested in sequence because currentIndex carries the position
                // reached by the previous page.
                if (pageNumber != this.currentPageNumber)
                {
                    throw new ArgumentOutOfRangeException(nameof(pageNumber));
                }

                cancellationToken.ThrowIfCancellationRequested();

                // For simplicity, we want to try to have pageSize items to pass
                // to Page<T>.Create at the end. Simpler implementation not worrying
                // about having MORE than pageSize items available.
                var currentMergedPage = new List<FieldValue>(this.pageSize);
                // The local copy shadows the field so the stored position only changes once the
                // page has been built.
                var currentIndex = this.currentIndex;
                var currentItemPresent = false;
                var nextItemPresent = false;
                FieldValue current = null;
                FieldValue next = null;

                // First trying to ensure we always have up to 2 items to compare. (see remarks in loop)
                currentItemPresent = await this.pagedCollection.TryLoadPageForItem(currentIndex, cancellationToken);
                current = currentItemPresent ? this.pagedCollection[currentIndex] : null;

                nextItemPresent = await this.pagedCollection.TryLoadPageForItem(currentIndex + 1, cancellationToken);
                next = nextItemPresent ? this.pagedCollection[currentIndex + 1] : null;

                do
                {
                    if (currentItemPresent && nextItemPresent)
                    {
                        // Both have values, compare
                        if (this.comparer.Equals(current, next))
                        {
                            // Coalesce values.
                            currentMergedPage.Add(new FieldValue(
                                 current.Value,
                                 current.Label,
                                 current.Count == null && next.Count == null ?
                                     (int?)null :
                                     (current.Count ?? 0) + (next.Count ?? 0)));

                            // Go to next item after next
                            currentIndex += 2;

                            // First trying to ensure we always have up to 2 items to compare.
                            currentItemPresent = await this.pagedCollection.TryLoadPageForItem(currentIndex, cancellationToken);
                            current = currentItemPresent ? this.pagedCollection[currentIndex] : null;

                            nextItemPresent = await this.pagedCollection.TryLoadPageForItem(currentIndex + 1, cancellationToken);
                            next = nextItemPresent ? this.pagedCollection[currentIndex + 1] : null;
                        }
                        else
                        {
                            currentMergedPage.Add(current);
                            currentIndex += 1;
                            // The next item becomes the current one without reloading it, so only
                            // the item after it has to be fetched.
                            current = next;

                            // current was taken the last time through, so try fetching more now.
                            nextItemPresent = await this.pagedCollection.TryLoadPageForItem(currentIndex + 1, cancellationToken);
                            next = nextItemPresent ? this.pagedCollection[currentIndex + 1] : null;
                        }
                    }
                    else
                    {
                        // A last item with nothing after it is added as-is; when neither is
                        // present nothing is added and the loop simply ends.
                        if (currentItemPresent && !nextItemPresent)
                        {
                            // Add current as-is and ignore 'next'
                            currentMergedPage.Add(current);
                            currentIndex += 1;
                            currentItemPresent = false;
                        }

                        // If we get to this point, one side or the other is empty.
                        // In some rare cases we could get here just to break immediately
                        // after the loop, but we have to have called TryLoadPageFOrItem
                        // before we could get here.
                        break;
                    }
                } 
                while (currentMergedPage.Count < pageSize 
                    && (currentItemPresent || nextItemPresent));

                // Update internal fetching state.
                this.currentPageNumber += 1;
                this.currentIndex = currentIndex;

                // The page is final only when the source can fetch no more pages and every loaded
                // item has been consumed.
                return Page.Create(
                    currentMergedPage,
                    this.pageSize,
                    !(this.pagedCollection.HasMorePages || currentIndex < this.pagedCollection.Count));
            }
        }
    }
}
