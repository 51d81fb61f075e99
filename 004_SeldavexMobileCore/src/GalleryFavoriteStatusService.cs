/*
 * Provides a favorite status service that keeps no state. Every item reports false, and setting a
 * status completes at once without recording it. Reset and InitializeFavorites do nothing, so a
 * favorite set through this service is never read back.
 */
namespace Seldavex.Mobile.Core
{
    using Seldavex.Mobile.Domain;

    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Gallery implementation of IFavoriteStatusService.
    /// </summary>
    public sealed class GalleryFavoriteStatusService : IFavoriteStatusService
    {
        public GalleryFavoriteStatusService()
        {
        }

        #region Implementation of IFavoriteStatusService 

        public Task<bool> GetFavoriteStatus(ISheetItem item, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        public Task SetFavoriteStatus(ISheetItem item, bool isFavorite, CancellationToken cancellationToken)
        {
            // Task.FromResult(0) serves as an already completed Task.
            return Task.FromResult(0);
        }

        public void Reset()
        {
        }

        public void InitializeFavorites(IEnumerable<ISheetItem> favoriteItems)
        {
        }
        #endregion
    }
}
