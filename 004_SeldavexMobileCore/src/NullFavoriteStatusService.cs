using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Null IFavoriteStatusService for tests and demos.
    /// </summary>
    public sealed class NullFavoriteStatusService : IFavoriteStatusService
    {
        /// <summary>
        /// Singleton
        /// </summary>
        public static readonly NullFavoriteStatusService Singleton = new NullFavoriteStatusService();

        /// <summary>
        /// One completed task is shared by every call, so repeated lookups allocate nothing.
        /// </summary>
        private readonly Task<bool> task;

        private NullFavoriteStatusService()
        {
            task = Task.FromResult(false);
        }

        public Task<bool> GetFavoriteStatus(ISheetItem item, CancellationToken cancellationToken)
        {
            return task;
        }

        public Task SetFavoriteStatus(ISheetItem item, bool isFavorite, CancellationToken cancellationToken)
        {
            // This isn't using SetResult(null) because we don't want to count on any undefined behavior of Task<object>
            // with a null result.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Nothing is stored, so there is nothing to clear.
        /// </summary>
        public void Reset()
        {
        }
    }
}
