using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Cache
{
    /// <summary>
    /// Handles populating and querying the cache
    /// </summary>
    public interface ICacheHandler<TResult>
    {
        /// <summary>
        /// Reads the cache only, with no network call; Populate fills it.
        /// </summary>
        CacheFetchResult<TResult> TryGetFromCache();
        /// <summary>
        /// Issues an HTTP request which populates the cache
        /// </summary>
        Task Populate(CancellationToken cancellationToken);

        /// <summary>
        /// Discards the cached state so the next lookup must populate again.
        /// </summary>
        void Reset();
    }
}
