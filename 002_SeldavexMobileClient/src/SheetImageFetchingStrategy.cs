using System;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    // Strategy to fetch the image for a sheet item, re-rendering if the cache is stale.
    public sealed class SheetImageFetchingStrategy : IImageFetchingStrategy<ISheetItem>
    {
        /// <summary>
        /// toTimeSpan is not null-checked, so a null value fails only when GetImage runs.
        /// </summary>
        public SheetImageFetchingStrategy(IServerPortal serverPortal, int scaleFactor, int width, int height, Func<CacheFreshness, TimeSpan> toTimeSpan, Func<string, DateTimeOffset?> getLastModifiedDate = null)
        {
            if (serverPortal == null)
                throw new ArgumentNullException(nameof(serverPortal));

            this.serverPortal = serverPortal;
            this.scaleFactor = scaleFactor;
            this.width = width;
            this.height = height;
            this.toTimeSpan = toTimeSpan;

            // Without a lookup, every request is sent with an unknown last-modified date.
            if (getLastModifiedDate == null)
                getLastModifiedDate = _ => null;

            this.getLastModifiedDate = getLastModifiedDate;
        }


        public async Task<IImage> GetImage(ISheetItem item, CancellationToken cancellationToken, CacheFreshness cacheFreshness)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            var sheet = item.PrimarySheet;
            // An item with no primary sheet yields a null image, not an error.
            if (sheet == null)
                return null; // no sheet image for this item...

            var maxCacheAge = toTimeSpan(cacheFreshness);

            try
            {
                // The lookup runs inside the try block, but only a ClientException is wrapped.
                // Other exceptions from it pass through unchanged.
                var lastModifiedDate = this.getLastModifiedDate(sheet.Id);
                return await serverPortal.GetSheetImage(sheet.Id, scaleFactor, width, height, maxCacheAge, lastModifiedDate, cancellationToken)
                                         .ConfigureAwait(continueOnCapturedContext: false);
            } 
            catch (ClientException e)
            {
                // we derive from OperationCanceledException, so we don't need special handling for cancellations
                throw new ImageFetchException("Failed to fetch sheet image.", e);
            }
        }
        private readonly IServerPortal serverPortal; // as specified in the constructor
        private readonly int scaleFactor; // as specified in the constructor
        private readonly int width; // as specified in the constructor. in points.
        private readonly int height; // as specified in the constructor. in points.
        private Func<CacheFreshness, TimeSpan> toTimeSpan = null;
        private readonly Func<string, DateTimeOffset?> getLastModifiedDate;

    }
}
