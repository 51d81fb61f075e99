/*
 * Provides three fixed layout configurations built through a private constructor: a gallery (sheet
 * images and gallery), sheet images without a gallery, and thumbnails (neither). The setters are
 * private, so the shared instances cannot be changed from outside and can be compared by
 * reference.
 */
namespace Seldavex.Mobile.Domain
{
    /// <summary>
    /// Basic layout attributes required for grid people places views.
    /// </summary>
    public sealed class StandardLayoutAttributes : ILayoutAttributes
    {
        /// <summary>
        /// Private, so only the three static instances exist.
        /// </summary>
        private StandardLayoutAttributes()
        {
        }

        public static readonly StandardLayoutAttributes ForGallery = new StandardLayoutAttributes { SupportsSheetImages = true, DisplaysGallery=true };

        public static readonly StandardLayoutAttributes ForSheetImages = new StandardLayoutAttributes { SupportsSheetImages = true, DisplaysGallery=false };

        public static readonly StandardLayoutAttributes ForThumbnailImages = new StandardLayoutAttributes { SupportsSheetImages = false, DisplaysGallery=false };

        #region ILayoutAttributes members

        public bool DisplaysGallery
        {
            get; private set;
        }

        public bool SupportsSheetImages
        {
            get; private set;
        }
        #endregion
    }
}
