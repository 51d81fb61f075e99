/*
 * Fetches thumbnails through the server portal while a semaphore caps how many requests are in
 * flight at once. Client errors are rethrown as ImageFetchException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    // Strategy to fetch the image for a sheet item.
    public sealed class ThumbnailImageFetchingStrategy : IImageFetchingStrategy<ISheetItem>
    {
        /// <summary>
        /// maxConcurrentRequests sets both the initial and the maximum semaphore count;
        /// SemaphoreSlim rejects a value below 1.
        /// </summary>
        public ThumbnailImageFetchingStrategy(IServerPortal serverPortal, int maxConcurrentRequests = 10)
        {
            if (serverPortal == null)
                throw new ArgumentNullException(nameof(serverPortal));

            this.serverPortal = serverPortal;
            this.semaphore = new SemaphoreSlim(maxConcurrentRequests, maxConcurrentRequests);
        }


        public async Task<IImage> GetImage(ISheetItem item, CancellationToken cancellationToken, CacheFreshness cacheFreshness)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            // The wait sits outside the try, so cancellation while waiting for a slot throws
            // before a slot is held, and the finally never releases one it lacks.
            await this.semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                return await this.serverPortal.GetThumbnailImage(item, cancellationToken).ConfigureAwait(false);
            }
            catch (ClientException e)
            {
                // we derive from OperationCanceledException, so we don't need special handling for cancellations
                throw new ImageFetchException("Failed to fetch thumbnail image.", e);
            }
            finally
            {
                // Releasing in finally returns the slot on success, on a wrapped ClientException
                // and on any other exception, keeping the count from draining.
                this.semaphore.Release();
            }
        }

        private readonly IServerPortal serverPortal;
        private readonly SemaphoreSlim semaphore;
    }
}
