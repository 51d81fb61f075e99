/*
 * Describes a paged collection: items read by index up to Count, more pages loaded by
 * FetchNextPage while HasMorePages, and observables for changes, new pages, fetch errors and
 * selection.
 */
using System;
using System.Threading;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.ViewModel
{
    public interface ICollectionViewModel<T> : IDisposable
    {
        IObservable<CancellationToken> CollectionChanged { get; }
        IObservable<PageAddedEventArgs> PageAdded { get; }
        IObservable<Exception> PageFetchError { get; }
        IObservable<ItemSelectedEventArgs<T>> ItemSelected { get; }

        int Count { get; }
        bool HasMorePages { get; }

        T GetItem(int index);
        void FetchNextPage();
        void SelectItem(int itemIndex);
    }
}
