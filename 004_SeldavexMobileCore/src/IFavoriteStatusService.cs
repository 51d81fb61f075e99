/*
 * Reads and sets a sheet item's favorite flag asynchronously with cancellation; Reset is
 * synchronous and takes no item.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Core
{
    public interface IFavoriteStatusService
    {
        Task<bool> GetFavoriteStatus(Domain.ISheetItem item, CancellationToken cancellationToken);

        Task SetFavoriteStatus(Domain.ISheetItem item, bool isFavorite, CancellationToken cancellationToken);

        void Reset();
    }
}
