using System;
using System.Threading;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Disposables;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

using static Seldavex.Mobile.Core.Logging.Logger;

namespace Seldavex.Mobile.ViewModel {
    /// <summary>
    /// Provides a paged view of a collection of items.
    /// </summary>
    public class CollectionViewModel<T> : ICollectionViewModel<T>, IDisposable {

        /// <summary>
        /// Every new collection published by the source replaces the current one through
        /// ChangeCollection.
        /// </summary>
        public CollectionViewModel(IObservable<IPagedCollection<T>> itemCollectionObservable)
        {
            if (itemCollectionObservable == null)
            {
                throw new ArgumentNullException(nameof(itemCollectionObservable));
            }

            this.collectionChangeSubscription = itemCollectionObservable.Subscribe(ChangeCollection);
        }

        public virtual void Dispose() 
        {
            this.collectionChangeSubscription.Dispose();
            this.pagedCollectionDisposable.Dispose();
        }

        /// <summary>
        /// Raised whenever the underlying collection changes.
        /// </summary>
        public IObservable<CancellationToken> CollectionChanged { get { return this.collectionChangedSubject.AsObservable(); } }

        /// <summary>
        /// Raised whenever a page becomes available.
        /// </summary>
        public IObservable<PageAddedEventArgs> PageAdded { get { return this.pageAddedSubject.AsObservable(); } }

        /// <summary>
        /// Raised whenever an error occurs attempting to fetch a page.
        /// </summary>
        /// <value>The page fetch error.</value>
        public IObservable<Exception> PageFetchError { get { return this.pageFetchErrorSubject.AsObservable(); } }

        /// <summary>
        /// Raised whenever an item is selected.
        /// </summary>
        public IObservable<ItemSelectedEventArgs<T>> ItemSelected { get { return this.itemSelectedSubject.AsObservable(); } }

        /// <summary>
        /// Gets the total number of items in the underlying collection.
        /// </summary>
        public int Count { get { return currentItemCount; } }

        /// <summary>
        /// Indicates whether more pages of data are available to be fetched.
        /// </summary>
        public bool HasMorePages { get { return this.pagedCollection.HasMorePages; } }

        /// <summary>
        /// Gets the item at the provided index.
        /// </summary>
        /// <param name="index">The item index.</param>
        public T GetItem(int index)
        {
            try
            {
                // Out-of-range indexes return default(T) instead of throwing, which SelectItem
                // treats as nothing to select.
                return this.pagedCollection[index];
            } catch (ArgumentOutOfRangeException) {
                return default(T);
            }
        }

        /// <summary>
        /// Fetches the next page of items, if any exist
        /// </summary>
        public void FetchNextPage()
        {
            // Collection and token are captured now, so a collection change mid-fetch cancels this
            // fetch rather than switching it to the new collection.
            var pagedCollection = this.pagedCollection;
            var pageFetchCancellationToken = this.pageFetchCancellationToken;

            Observable.FromAsync<int>(cancellationToken => 
            {
                // The fetch stops when either the subscription is cancelled or the collection it
                // belongs to is replaced.
                var linkedTokenSource = System.Threading.CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, pageFetchCancellationToken);
                return pagedCollection.FetchNextPage(linkedTokenSource.Token);
            })
            .Subscribe(
                _ => { /* Do nothing, we don't care about the # of items fetched */ }, 
                this.OnPageFetchError, 
                pageFetchCancellationToken);
        }

        /// <summary>
        /// Marks the item at the given index as selected.
        /// </summary>
        public void SelectItem(int itemIndex)
        {
            var item = this.GetItem(itemIndex);
            if (item == null)
            {
                return;
            }
            itemSelectedSubject.OnNext(new ItemSelectedEventArgs<T>(itemIndex, item));
        }

        private void OnPageFetchError(Exception exception)
        {
            // Cancellations are expected when the collection changes, so they are not logged but
            // are still reported to PageFetchError subscribers.
            if (!(exception is OperationCanceledException)) {
                LogPageFetchError(exception);
            }
            this.pageFetchErrorSubject.OnNext(exception);
        }

        private static void LogPageFetchError(Exception exception)
        {
            Instance.Log(typeof(CollectionViewModel<T>).FullName, LogLevel.Error, "PageFetch", "Exception: {0}", exception);
        }

        private void ChangeCollection(IPagedCollection<T> newCollection)
        {
            // Cancels the previous collection's page subscription and any fetches linked to its
            // token before switching.
            this.pagedCollectionDisposable.Disposable = null;

            // A null collection leaves pageFetchCancellationToken as the previous, already
            // cancelled token, so fetches on the empty collection are cancelled immediately.
            if (newCollection == null) {
                this.pagedCollection = PagedCollection.Empty<T>();
                this.currentItemCount = 0;
            } else {
                this.pagedCollection = newCollection;
                this.currentItemCount = newCollection.Count;

                var cancellation = new CancellationDisposable();
                this.pagedCollection.PageAdded.Subscribe(this.HandlePageAvailable, cancellation.Token);
                this.pagedCollectionDisposable.Disposable = cancellation;

                this.pageFetchCancellationToken = cancellation.Token;
            }

            // Subscribers receive the token that is cancelled when this collection is replaced,
            // and the latest is replayed to late subscribers.
            collectionChangedSubject.OnNext(this.pageFetchCancellationToken);
        }

        private void HandlePageAvailable(PageAddedEventArgs pageAdded)
        {
            // Only a page that starts exactly at the current end is accepted; for example with 20
            // items a page at index 20 of 10 items raises the count to 30, while a repeated page
            // at index 0 is ignored.
            if (pageAdded.StartIndex != currentItemCount)
            {
                return;
            }
            currentItemCount += pageAdded.Count;
            pageAddedSubject.OnNext(pageAdded);
        }

        int currentItemCount;
        readonly ISubject<CancellationToken> collectionChangedSubject = new ReplaySubject<CancellationToken>(1);
        readonly ISubject<ItemSelectedEventArgs<T>> itemSelectedSubject = new Subject<ItemSelectedEventArgs<T>>();
        readonly ISubject<PageAddedEventArgs> pageAddedSubject = new Subject<PageAddedEventArgs>();
        readonly ISubject<Exception> pageFetchErrorSubject = new Subject<Exception>();
        readonly SerialDisposable pagedCollectionDisposable = new SerialDisposable();
        IPagedCollection<T> pagedCollection = PagedCollection.Empty<T>();
        /// <summary>
        /// Starts already cancelled, so FetchNextPage before any collection arrives does nothing.
        /// </summary>
        CancellationToken pageFetchCancellationToken = new CancellationToken(true);
        IDisposable collectionChangeSubscription = Disposable.Empty;
    }
}
