namespace Seldavex.Mobile.Core
{
    using System;
    using System.Collections.Generic;
    using System.Reactive;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Reactive.Threading.Tasks;
    using System.Threading;
    using System.Threading.Tasks;
    using Domain;

    /// <summary>
    /// Represents a collection of <typeparamref name="T"/> items that are lazily loaded on a page by page basis.
    /// </summary>
    /// <typeparam name="T">The generic type parameter.</typeparam>
    /// <remarks>
    /// <para>
    /// <see cref="FetchNextPage"/> can be called repeatedly from multiple threads at once without waiting for the intermediate pages to finish loading. For example, suppose there are no pages loaded into the paged collection. By calling <see cref="FetchNextPage"/> multiple times without waiting for the requested pages to finish loading, it will load and append three pages into the collection. Thus, this method guarantees pages are loaded in a lazy, yet predictable way.<br/>
    /// Additionally, this method is idempotent and will return immediately if the last page was already loaded.<br/>
    /// <strong>Requesting a non-contiguous page index for loading will fault the returned <see cref="Task{Int32}"/> with an <see cref="IndexOutOfRangeException"/>.</strong> This is due to the requested index not yet being known or not being contiguous relative to the last requested page.
    /// </para>
    /// <para>
    /// For safety against infinite loops, assume no page should have a page size of zero and that <strong>pages with a zero <see cref="IPage{T}.PageSize"/> will be ignored</strong>. However, zero legal count pages can still be added and will be treated no different from non-zero pages.
    /// </para>
    /// <para>
    /// <see cref="PageAdded"/> will receive legal count values if observers are already receiving values before <see cref="FetchNextPage"/> is called.
    /// </para>
    /// </remarks>
    /// <threadsafety static="true" instance="true" />
    public sealed class PagedCollection<T> : IPagedCollection<T>, IDisposable
    {
        readonly Func<int, CancellationToken, Task<IPage<T>>> getPage;
        // The page size being used. This is in the field to make Count calculations easier and faster.
        int pageSize; // 0 by default
        int count; // 0 by default
        /// <summary>
        /// Builds an already-cancelled task so that no page is loaded for a request that cannot be
        /// served.
        /// </summary>
        static Task<TResult> CreateCancelledTask<TResult>()
        {
            var cancelSource = new TaskCompletionSource<TResult>();
            cancelSource.SetCanceled();
            return cancelSource.Task;
        }

        readonly CancellationDisposable instanceCancellation = new CancellationDisposable();
        readonly ISubject<PageAddedEventArgs> pageAddedSubject =
            new Subject<PageAddedEventArgs>();
        //
        // Sequencer that can pipe two observables (plumbing) into an action (fixture).
        //
        readonly ISubject<CancellationToken> instanceLock =
            new Subject<CancellationToken>();
        readonly ISubject<Tuple<int, CancellationToken, IObserver<int>>> fetchNextPageRequest =
            new Subject<Tuple<int, CancellationToken, IObserver<int>>>();
        readonly Object lockObject = new Object();
        List<IReadOnlyList<T>> pages = new List<IReadOnlyList<T>>(capacity: 10);
        bool hasMorePages = true;
        // Pages received from the loader, including empty ones that are not stored.
        int loadedPageCount; // 0 by default
        // Requests handed an index but not yet finished.
        int pendingRequestCount; // 0 by default

        /// <summary>
        /// Initializes a new instance of the <see cref="PagedCollection{T}"/> class.
        /// </summary>
        /// <param name="getPage">A delegate that can be called repeatedly to get the next page of items. This delegate must return <see langword="null"/> to indicate that no more pages are available.</param>
        /// <exception cref="ArgumentNullException"><paramref name="getPage"/> is <see langword="null"/>.</exception>
        public PagedCollection(Func<int, CancellationToken, Task<IPage<T>>> getPage)
        {
            if (getPage == null)
                throw new ArgumentNullException(nameof(getPage));

            this.getPage = getPage;

            // The join pairs each request with one token from instanceLock, so only one fetch runs
            // at a time; the token is re-published when that fetch ends, releasing the next queued
            // request in arrival order.
            var loaderPlan =
                instanceLock // use own lock w/ cancellation
                .And(fetchNextPageRequest)
                .Then((instanceCancellationToken, fetchRequest) =>
                {
                    var requestedPageIndex = fetchRequest.Item1;
                    // Links the instance token to the caller's token, so disposing the collection
                    // or cancelling the request both stop the fetch.
                    var requestCancellationToken = CancellationTokenSource.CreateLinkedTokenSource(instanceCancellationToken, fetchRequest.Item2).Token;
                    var result = fetchRequest.Item3;

                    Observable
                    .FromAsync((cancellationToken) =>
                    {
                        lock (lockObject)
                        {
                            // The index was captured when the request was queued, so a request
                            // queued behind one that already loaded that index no longer matches
                            // loadedPageCount and is cancelled instead of loading the page twice.
                            if (!hasMorePages // no more pages according to last page
                                || requestedPageIndex != loadedPageCount) // requested page not contiguous
                            {
                                // A cancelled task makes FromAsync end in OnError, so the caller's
                                // task is cancelled and the token is still passed on.
                                return CreateCancelledTask<IPage<T>>();
                            }
                        }

                        // Adds FromAsync's own token, which fires when this subscription is
                        // dropped.
                        var grandCancellationTokenSource =
                            CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, requestCancellationToken);

                        grandCancellationTokenSource.Token.ThrowIfCancellationRequested();
                        return getPage(requestedPageIndex, grandCancellationTokenSource.Token);
                    })
                    .Subscribe(
                        (page) =>
                        {
                            int offset;
                            var legalCount = page.Items.Count;
                            lock (lockObject)
                            {
                                // The offset is the item count before this page; for example with
                                // 20 items loaded and a page of 10, the event reports offset 20
                                // and count 10.
                                offset = count;
                                loadedPageCount++;
                                pendingRequestCount--;
                                // Empty pages are not stored, so every stored page holds items and
                                // index arithmetic never lands on an empty page.
                                if (legalCount > 0)
                                {
                                    pages.Add(page.Items);
                                    // Checked so a total beyond int.MaxValue throws instead of
                                    // wrapping negative.
                                    count = checked(count + legalCount);
                                }
                                // Taken from every page, so a last page with no items still stops
                                // further fetches.
                                hasMorePages = !page.IsLastPage;

                                // Set the page size lazily in case the concrete pages have dynamic sizes.
                                if (pageSize == 0)
                                    pageSize = page.PageSize;
                            }

                            //
                            // Only receivers receive legal count values.
                            //
                            result.OnNext(legalCount);

                            //
                            // Receive all counts to keep pages mapped correctly.
                            //
                            pageAddedSubject.OnNext(
                                new PageAddedEventArgs(
                                    offset,
                                    legalCount
                                ));

                            // Completing the subject ends PageAdded for all observers; later
                            // fetches return cancelled tasks, so nothing is published after this.
                            if (page.IsLastPage)
                                pageAddedSubject.OnCompleted();
                        },
                        (exception) =>
                        {
                            lock (lockObject)
                                pendingRequestCount--;
                            result.OnError(exception);
                            // Re-publishing the token on error as well as completion keeps one
                            // failed page from blocking all later requests.
                            instanceLock.OnNext(instanceCancellationToken);
                        },
                        () =>
                        {
                            result.OnCompleted();
                            instanceLock.OnNext(instanceCancellationToken);
                        }
                    );

                    return Unit.Default;
                });

            Observable
                .When(loaderPlan)
                .Subscribe(instanceCancellation.Token);

            // Seeds the first token; without it the join never fires and every FetchNextPage task
            // stays pending.
            instanceLock.OnNext(instanceCancellation.Token);
        }

        /// <summary>
        /// Releases all resources used by this <see cref="PagedCollection{T}"/>.
        /// </summary>
        public void Dispose()
        {
            // Cancelling the instance token ends the join subscription and cancels any fetch in
            // progress through the linked tokens.
            instanceCancellation.Dispose();
        }

        /// <inheritdoc />
        public IObservable<PageAddedEventArgs> PageAdded
        {
            get { return pageAddedSubject.AsObservable(); }
        }

        /// <inheritdoc />
        public bool HasMorePages
        {
            get { lock (lockObject) return hasMorePages; }
        }

        /// <inheritdoc />
        public Task<int> FetchNextPage(CancellationToken cancellationToken)
        {
            int pageIndex;
            bool hasMorePages;
            lock (lockObject)
            {
                // The next page index follows the loaded pages and those already requested, read
                // under the lock together with hasMorePages so both describe the same state.
                pageIndex = loadedPageCount + pendingRequestCount;
                hasMorePages = this.hasMorePages;
                if (hasMorePages)
                    pendingRequestCount++;
            }
            if (!hasMorePages)
                return CreateCancelledTask<int>();

            // AsyncSubject keeps the last value until completion, so the task gets the count even
            // when the load finishes before ToTask subscribes.
            var subject = new AsyncSubject<int>();
            var arg = Tuple.Create(pageIndex, cancellationToken, (IObserver<int>)subject);
            fetchNextPageRequest.OnNext(arg);

            return subject.ToTask();
        }

        /// <inheritdoc />
        public int Count
        {
            get { lock (lockObject) return count; }
        }

        /// <inheritdoc />
        public T this[int index]
        {
            get
            {
                // No need for a lock; worst case throws intended exception, whereas
                // duplicating code plus lock will incur overhead.
                if (index < 0 || index >= Count)
                    throw new ArgumentOutOfRangeException(nameof(index), index, "Index is not valid.");

                IReadOnlyList<T> page;
                lock (lockObject)
                {
                    // Assumes every stored page except the last holds exactly pageSize items; for
                    // example with pageSize 10, index 23 maps to page 2, position 3.
                    var pageIndex = index / pageSize;
                    page = this.pages[pageIndex];
                }

                return page[index % pageSize];
            }
        }
    }
}
