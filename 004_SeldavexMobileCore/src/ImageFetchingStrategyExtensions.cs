namespace Seldavex.Mobile.Core
{
    using System;
    using Seldavex.Mobile.Domain;

    public static class ImageFetchingStrategyExtensions
    {
        /// <summary>
        /// Gets a cached image or null, without initiating a fetch operation.
        /// </summary>
        /// <returns>
        /// A non-null image if it exists in the cache, otherwise null.
        /// </returns>
        /// <param name="imageFetcher">The image fetching strategy on which to invoke this extension method.</param>
        /// <param name="item">The item for which to get an image.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when parameter <c>imageFetcher</c> is null.
        /// </exception>
        public static IImage GetCachedImage<TItem>(this IImageFetchingStrategy<TItem> imageFetcher, TItem item)
        {
            if (imageFetcher == null)
            {
                throw new ArgumentNullException("imageFetcher");
            }

            // Only strategies that also implement ICachingImageFetchingStrategy can answer without
            // a fetch; for every other strategy this returns null rather than starting a download.
            var cachingFetcher = imageFetcher as ICachingImageFetchingStrategy<TItem>;
            if (cachingFetcher != null)
            {
                return cachingFetcher.GetCachedImage(item);
            }
            return null;
        }
    }
}
