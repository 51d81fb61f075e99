using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Asks the client to do any pending operations.
    /// </summary>
    public interface IBackgroundFetcher
    {
        /// <summary>
        /// Do a pending operation for the client.
        /// </summary>
        /// <param name="cancellationToken"> The token used to cancel the request.</param>
        /// <returns> A value of time indicating now (immediately) or later (some time from now) indicating when another fetch should be issued.</returns>
        Task<int> DoFetch(CancellationToken cancellationToken);
    }
}
