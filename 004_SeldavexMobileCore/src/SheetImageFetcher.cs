/*
 * Pairs the strategy for full-size sheet images with the one for thumbnails, and provides a fixed
 * mapping from freshness level to maximum image age.
 */
namespace Seldavex.Mobile.Core
{
    using Domain;
    using System;
    using Seldavex.Mobile.Client;

    public sealed class SheetImageFetcher
    {

        public IImageFetchingStrategy<ISheetItem> Default { get; }

        public IImageFetchingStrategy<ISheetItem> Thumbnail { get; }

        public SheetImageFetcher(IImageFetchingStrategy<ISheetItem> originalImageFetchingStrategy, IImageFetchingStrategy<ISheetItem> thumbnailImageFetchingStrategy)
        {
            if (originalImageFetchingStrategy == null) throw new ArgumentNullException(nameof(originalImageFetchingStrategy));
            if (thumbnailImageFetchingStrategy == null) throw new ArgumentNullException(nameof(thumbnailImageFetchingStrategy));
            this.Default = originalImageFetchingStrategy;
            this.Thumbnail = thumbnailImageFetchingStrategy;
        }

        /// <summary>
        /// Uses one strategy for both sizes.
        /// </summary>
        public SheetImageFetcher(IImageFetchingStrategy<ISheetItem> imageFetchingStrategy)
            : this(imageFetchingStrategy, imageFetchingStrategy)
        {
        }
    }

    public static class ImageCacheFreshness
    {
        /// <summary>
        /// Fixed counterpart of CacheFreshnessInterval at its defaults: Expired and Recent allow 4
        /// hours, the same as 240 minutes, and Now and AlwaysRefresh allow 1 minute. Unknown values
        /// throw.
        /// </summary>
        public static TimeSpan ToTimeSpan(CacheFreshness cacheFreshness)
        {
            switch (cacheFreshness)
            {
                case CacheFreshness.Expired:
                case CacheFreshness.Recent:
                    return TimeSpan.FromHours(4);

                case CacheFreshness.Now:
                case CacheFreshness.AlwaysRefresh:
                    return TimeSpan.FromMinutes(1);

                default:
                    throw new ArgumentOutOfRangeException(nameof(cacheFreshness), cacheFreshness, $"Unknown {nameof(CacheFreshness)} value - please add case in {nameof(SheetImageFetchingStrategy)}.{nameof(ToTimeSpan)}.");
            }
        }
    }
}
