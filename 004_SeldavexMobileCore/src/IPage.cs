/*
 * Read-only page of items with its size and a last-page flag; covariant in T.
 */
using System.Collections.Generic;

namespace Seldavex.Mobile.Core
{
    public interface IPage<out T>
    {
        bool IsLastPage { get; }

        int PageSize { get; }

        IReadOnlyList<T> Items { get; }
    }
}
