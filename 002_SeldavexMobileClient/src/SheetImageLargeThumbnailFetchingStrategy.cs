using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Implements the logic for retrieving a sheet image at a given size, given a pair of functions for accessing the edge cache and refreshing the image in the edge cache.
    /// </summary>
    public sealed class SheetImageLargeThumbnailFetchingStrategy : ICachingImageFetchingStrategy<ISheetItem>
    {
        /// <summary>
        /// Takes a sheet id and an optional freshness; a null freshness is what the post-refresh
        /// read and GetCachedImage pass.
        /// </summary>
        private readonly Func<string, CacheFreshness?, IImage> getImageFromCache;
        private readonly Func<ISheetItem, CancellationToken, CacheFreshness, Task> updateCachedImage;
        public SheetImageLargeThumbnailFetchingStrategy(Func<string, CacheFreshness?, IImage> getImageFromCache, Func<ISheetItem, CancellationToken, CacheFreshness, Task> updateCachedImage)
        {
            if (getImageFromCache == null) throw new ArgumentNullException("getImageFromCache");
            if (updateCachedImage == null) throw new ArgumentNullException("updateCachedImage");

            this.getImageFromCache = getImageFromCache;
            this.updateCachedImage = updateCachedImage;
        }

        /// <summary>
        /// Returns an image for the given sheet item, resolving the image from local cache if possible and refreshing the cache as necessary.
        /// </summary>
        /// <param name="item">The ISheetItem for which to retrieve an image.</param>
        /// <param name="cacheFreshness">Indicates the maximum age for cached images. Permits immediate return of cached images, return cached image after a faster sync or traditional cache check using file time.</param>
        /// <param name="cancellationToken">A cancellationToken that can be used to cancel an in-progress fetch.</param>
        /// <returns>An asynchrnous task that represents the fetch once completed. The task returns an instance of IImage containing image bytes or null if no image could be fetched.</returns>
        public async Task<IImage> GetImage(ISheetItem item, CancellationToken cancellationToken, CacheFreshness cacheFreshness = CacheFreshness.NotSpecified )
        {
            if (item == null) throw new ArgumentNullException("item");
            // Checked before any cache access, so a token that is already cancelled never touches
            // the cache.
            cancellationToken.ThrowIfCancellationRequested();
            var sheet = item.PrimarySheet;
            // Items without a primary sheet id have no cache key and yield null without a fetch.
            if (sheet == null || sheet.Id == null)
                return null;
            var image = TryGetImageFromCache(sheet.Id, cacheFreshness);
            if (image == null)
            {
                // Runs only on a cache miss, and the refresh uses the caller's freshness.
                await updateCachedImage(item, cancellationToken, cacheFreshness);
                // The re-read passes no freshness, so any image the refresh stored is accepted. It
                // may still be null if the refresh stored nothing.
                image = TryGetImageFromCache(sheet.Id);
            }
            return image;
        }

        /// <summary>
        /// Reads the cache only, never refreshes, and ignores freshness.
        /// </summary>
        public IImage GetCachedImage(ISheetItem item)
        {
            if(item == null) throw new ArgumentNullException("item");

            var sheet = item.PrimarySheet;
            if (sheet == null || sheet.Id == null) return null;

            return TryGetImageFromCache(sheet.Id);
        }

        private IImage TryGetImageFromCache(string sheetId, CacheFreshness? cacheFreshness = null)
        {
            try
            {
                return getImageFromCache(sheetId, cacheFreshness);
            }
            catch (IOException ex)
            {
                // Only IOException is wrapped; other exceptions from the cache function pass
                // through unchanged.
                throw new ImageFetchException("Failed to retrieve sheet image from cache.", ex);
            }
        }
    }
}
