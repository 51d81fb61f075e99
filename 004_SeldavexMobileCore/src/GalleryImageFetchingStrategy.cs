namespace Seldavex.Mobile.Core
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.IO;
    using Seldavex.Mobile.Domain;

    /// <summary>
    /// Gallery implementation of IImageFetchingStrategy<ISheetItem>, used to fetch the primary image of a sheet item.
    /// </summary>
    public sealed class GalleryImageFetchingStrategy : IImageFetchingStrategy<ISheetItem>
    {
        private readonly IImageFactory imageFactory;
        public GalleryImageFetchingStrategy(IImageFactory factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            this.imageFactory = factory;
        }

        #region Implementation of IImageFetchingStrategy<ISheetItem> 
        /// <summary>
        /// A null item throws, but a sheet item with no primary sheet or with an empty thumbnail
        /// URL gives a completed task with a null image instead of an error.
        /// </summary>
        public Task<IImage> GetImage(ISheetItem item, CancellationToken cancellationToken, CacheFreshness cacheFreshness)
        {
            // This is allowed to success with a null IImage result when item.ThumbnailUrl is null or empty.

            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            var itemSheet = item.PrimarySheet;
            // The image is loaded synchronously and wrapped in a completed task, so the
            // cancellation token and cacheFreshness have no effect here.
            var task = itemSheet == null || string.IsNullOrEmpty(itemSheet.ThumbnailUrl) 
                ? Task.FromResult<IImage>(null)
                : Task.FromResult(this.GetImage(itemSheet));

            return task;
        }

        #endregion

        private IImage GetImage(Seldavex.Mobile.Domain.Sheet sheet)
        {
            // Thumbnail URLs are read as paths relative to a bundled "Gallery" folder, e.g.
            // "a.png" becomes "Gallery/a.png".
            var path = System.IO.Path.Combine("Gallery", sheet.ThumbnailUrl);
            return this.imageFactory.LoadImageFromFile(path);
        }
    }
}
