namespace Seldavex.Mobile.Core
{
    using System;
    using System.IO;
    using System.Linq;

    using Seldavex.Mobile.Domain;

    /// <summary>
    /// Implementation of an image caching service for sheet images.
    /// </summary>
    /// <remarks>
    /// This implementation persists (caches) image content directly to the file system.
    /// </remarks>
    public sealed class SheetImageCache
    {
        #region Private Instance Fields

        private readonly IImageFactory imageFactory;
        private readonly string originalImageFilePathFormat;
        private readonly string thumbnailImageFilePathFormat;
        private readonly int thumbnailImageWidth;
        private readonly int thumbnailImageHeight;
        /// <summary>
        /// Receives a sheet id after each save so that views showing that sheet can reload its
        /// image.
        /// </summary>
        private readonly IObserver<string> sheetImageChanged;

        // Converts a cache freshness value to the maximum age of a cached image. If the server update time of a cached
        // image plus this age lies in the past, the cached image is discarded and null is returned.
        private Func<CacheFreshness, TimeSpan> toTimeSpan; 
        
        #endregion

        #region Constructor

        /// <summary>
        /// Constructs an instance of the SheetImageCache.
        /// </summary>
        /// <param name="imageFactory">
        /// An IImageFactory for creating an initial instance of an IImage from a file.
        /// </param>
        /// <param name="originalImageCacheRoot">
        /// Root path to a directory used to cache the original, unprocessed image content of the sheet.
        /// </param>
        /// <param name="thumbnailImageCacheRoot">
        /// Root path to a directory used to cache the scaled and cropped image content of the sheet. 
        /// </param>
        /// <param name="thumbnailImageWidth">
        /// Width of the resulting image that is stored in the cache (<paramref name="thumbnailImageCacheRoot"/>).
        /// </param>
        /// <param name="thumbnailImageHeight">
        /// Height of the resulting image that is stored in the cache (<paramref name="thumbnailImageCacheRoot"/>).
        /// </param>
        /// <param name="sheetImageChanged">
        /// A reference to a subject which should be signaled each time the image cache for a sheet is updated. 
        /// </param>
        /// <param name="toTimeSpan">
        /// A function that converts sheet image cache freshness constants to time spans.
        /// </param> 
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when any of the parameters <c>imageFactory</c>, <c>originalImageCacheRoot</c>, <c>thumbnailImageCacheRoot</c>, <c>sheetImageChanged</c>, or <c>toTimeSpan</c> is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// Thrown when the parameters <c>originalImageCacheRoot</c>, <c>thumbnailImageCacheRoot</c> have the same value.
        /// </exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// Thrown when either parameter <c>thumbnailImageWidth</c> or <c>thumbnailImageHeight</c> is less than one.
        /// </exception>
        public SheetImageCache(IImageFactory imageFactory, 
                               string originalImageCacheRoot, 
                               string thumbnailImageCacheRoot, 
                               int thumbnailImageWidth, 
                               int thumbnailImageHeight,
                               IObserver<string> sheetImageChanged, 
                               Func<CacheFreshness, TimeSpan> toTimeSpan)
        {
            if (imageFactory == null)
            {
                throw new ArgumentNullException("imageFactory");
            }
            if (originalImageCacheRoot == null)
            {
                throw new ArgumentNullException("originalImageCacheRoot");
            }
            if (thumbnailImageCacheRoot == null)
            {
                throw new ArgumentNullException("thumbnailImageCacheRoot");
            }
            // The roots are compared ignoring case because both caches use the same file name
            // pattern; roots that differ only in case could map to one folder, and thumbnails
            // would then overwrite originals.
            if (string.Equals(originalImageCacheRoot, thumbnailImageCacheRoot, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The cache roots originalImageCacheRoot and thumbnailImageCacheRoot must have different values.");
            }
            if (thumbnailImageWidth < 1)
            {
                throw new ArgumentOutOfRangeException("thumbnailImageWidth", thumbnailImageWidth, "Value must be greater than zero.");
            }
            if (thumbnailImageHeight < 1)
            {
                throw new ArgumentOutOfRangeException("thumbnailImageHeight", thumbnailImageHeight, "Value must be greater than zero.");
            }
            if (sheetImageChanged == null)
            {
                throw new ArgumentNullException("sheetImageChanged");
            }
            if (toTimeSpan == null)
            {
                throw new ArgumentNullException("toTimeSpan");
            }

            this.imageFactory = imageFactory;

            // {0} is filled with the sheet id later, e.g. sheet "7" is stored as "sheet7.png"
            // under each root.
            var sheetImageFileName = "sheet{0}.png";
            this.originalImageFilePathFormat = Path.Combine(originalImageCacheRoot, sheetImageFileName);
            this.thumbnailImageFilePathFormat = Path.Combine(thumbnailImageCacheRoot, sheetImageFileName);

            this.thumbnailImageWidth = thumbnailImageWidth;
            this.thumbnailImageHeight = thumbnailImageHeight;
            this.sheetImageChanged = sheetImageChanged;
            this.toTimeSpan = toTimeSpan;
        }
        #endregion

        #region Public Interface

        /// <summary>
        /// Saves the original image to the cache.
        /// </summary>
        /// <param name="sheetId">
        /// The sheet to which this image belongs. 
        /// </param>
        /// <param name="image">
        /// The image to cache.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when the parameter <c>sheetId</c> is null. 
        /// </exception>
        public void SaveOriginalImage(string sheetId, IImage image)
        {
            if (sheetId == null)
            {
                throw new ArgumentNullException("sheetId");
            }
            if (image != null)
            {
                var originalCacheFilePath = String.Format(this.originalImageFilePathFormat, sheetId);
                var thumbnailCacheFilePath = String.Format(this.thumbnailImageFilePathFormat, sheetId);
                // The original is written first, and the thumbnail is then derived from the same
                // in-memory image, so the two files come from the same content.
                image.Save(originalCacheFilePath);
                // The thumbnail is disposed once it is saved, since only the file is kept.
                using (var thumbnail = image.FitTo(this.thumbnailImageWidth, this.thumbnailImageHeight))
                {
                    thumbnail.Save(thumbnailCacheFilePath);
                }
            }
            // Listeners are notified even when the image is null, so a sheet that has no image
            // still gets its view refreshed.
            sheetImageChanged.OnNext(sheetId); // Call this whether the image is null or not.
        }

        private IImage GetImage(string sheetId, CacheFreshness? cacheFreshness, string filePathFormat)
        {
            if (sheetId == null)
            {
                throw new ArgumentNullException("sheetId");
            }
            // AlwaysRefresh never reads the cache, so the caller has to fetch again.
            if (cacheFreshness == CacheFreshness.AlwaysRefresh)
            {
                return null;
            }
            var filePath = String.Format(filePathFormat, sheetId);
            var result = imageFactory.LoadImageFromFile(filePath);
            // A null freshness means no age check, and any cached file is returned whatever its
            // age.
            if (result != null && cacheFreshness != null)
            {
                var freshness = toTimeSpan(cacheFreshness.Value);
                // The age counts from the server update time stored with the image, not from the
                // time the file was written; e.g. updated at 10:00 with a one-hour freshness, it
                // expires at 11:00.
                var serverStalenessCutoff = result.ServerUpdateTime.Add(freshness);
                if (serverStalenessCutoff < DateTimeOffset.UtcNow)
                {
                    // A stale image is disposed before null is returned, because the caller never
                    // receives it and so cannot release it.
                    result.Dispose();
                    return null;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the original image of the sheet, if it exists in this cache, otherwise returns null.
        /// </summary>
        /// <param name="sheetId">
        /// The sheet to which the image belongs.
        /// </param>
        /// <returns>
        /// The sheet image, if it already exists in this cache, otherwise null.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when the parameter <c>sheetId</c> is null.
        /// </exception>
        public IImage GetOriginalImage(string sheetId, CacheFreshness? cacheFreshness = null) 
        {
            return this.GetImage(sheetId, cacheFreshness, this.originalImageFilePathFormat);
        }

        /// <summary>
        /// Gets the thumbnail image of the sheet, if it already exists in this cache, otherwise returns null.
        /// </summary>
        /// <param name="sheetId">
        /// The sheet to which the image belongs.
        /// </param>
        /// <returns>
        /// The sheet image, if it already exists in this cache, otherwise null.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when the parameter <c>sheetId</c> is null.
        /// </exception>
        public IImage GetLargeThumbnailImage(string sheetId, CacheFreshness? cacheFreshness) 
        {
            return this.GetImage(sheetId, cacheFreshness, this.thumbnailImageFilePathFormat);
        }
        #endregion
    }
}
