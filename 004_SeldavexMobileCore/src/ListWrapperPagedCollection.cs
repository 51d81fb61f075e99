using System;
using System.Collections.Generic;
using System.Threading;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Core
{
    /// <summary>
	/// Simple <see cref="IPagedCollection{T}"/> that accepts a readonly list as its data source.
    /// This implementation is immutable once constructed.
    /// </summary>
    public sealed class ListWrapperPagedCollection<T> : IPagedCollection<T>
    {
		/// <summary>
		/// Copy-constructor taking a readonly list as source. The list entries will be aliased (not copied).
		/// </summary>
        public ListWrapperPagedCollection(IReadOnlyList<T> source)
        {
            // Rejected eagerly; the list is kept by reference, so later changes to it show
            // through.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            items = source;
        }

		// IDisposable interface - no-op on dispose.
        public void Dispose()
        {
        }

		// The PagedCollection API is all about "load the next page". Since this is immutable/readonly
		// collection wrapper on readonly list, there is no "fetch next", so the Task yielded
		// from FetchNextPage() will always be cancelled.
		public Task<int> FetchNextPage(CancellationToken cancellationToken)
        {
            TaskCompletionSource<int> taskCompletionSource = new TaskCompletionSource<int>();
            // Cancelled rather than returning 0, so awaiting callers see TaskCanceledException.
            taskCompletionSource.SetCanceled();
            return taskCompletionSource.Task;
        }

		// IPagedCollection interface. Straightforward reference to underlying readonly list items.
		public int Count
        {
            get
            {
                // Count and the indexer follow the wrapped list directly.
                return items.Count;
            }
        }

        public T this[int index]
        {
            get
            {
                return items[index];
            }
        }

		// Though each ListWrapperPagedCollection wraps a readonly list and thus includes none but the total
		// number of items passed to it as a list, the HasMorePages and associated PageAdded observable members
		// of the IPagedCollection interface always report that there are no more pages of this collection.

        public bool HasMorePages
        {
            get
            {
                // Always false, so paging code never calls FetchNextPage for this collection.
                return false;
            }
        }

		// Empty observable - this collection is immutable, so no new pages can appear "later on".
        public IObservable<PageAddedEventArgs> PageAdded
        {
            get
            {
                // One shared empty observable that completes immediately on each subscription.
                return pageAddedObservable;
            }
        }

        // The underlying immutable source items.
        private readonly IReadOnlyList<T> items;

		// The unchanging and empty PageAdded observable for the IPagedCollection interface.
        private readonly IObservable<PageAddedEventArgs> pageAddedObservable = Observable.Empty<PageAddedEventArgs>();
    }
}
