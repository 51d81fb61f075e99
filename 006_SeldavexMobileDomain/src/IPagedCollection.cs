/*
 * A disposable, indexed collection loaded page by page; PageAdded reports the start index and item
 * count of each added page.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Domain
{
    public interface IPagedCollection<out T> : IDisposable
    {
        int Count { get; }
        T this[int index] { get; }

        Task<int> FetchNextPage(CancellationToken cancellationToken);

        bool HasMorePages { get; }

        IObservable<PageAddedEventArgs> PageAdded { get; }
    }
}
