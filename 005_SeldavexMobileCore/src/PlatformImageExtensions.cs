using Android.Graphics;
using Android.Widget;
using System;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Core
{
    // This class provides utility extensions for IImage.
    public static class PlatformImageExtensions
    {
        // Attempts to convert the specified image to a platform specific implementation; otherwise an exception is thrown.
        static IPlatformImage ToPlatformImage(IImage image)
        {
            if (image == null)
                throw new ArgumentNullException(nameof(image));

            // Only images that implement the platform interface can be shown or turned into
            // bitmaps.
            if (!(image is IPlatformImage))
                throw new NotSupportedException("Specified IImage cannot be converted to platform-specific image type.");

            return (IPlatformImage)image;
        }

        /// <summary>
        /// Loads the image into a view.
        /// </summary>
        /// <param name="image">The image component.</param>
        /// <param name="imageView">The view to load the image into.</param>
        public static void LoadIntoView(this IImage image, ImageView imageView)
        {
            ToPlatformImage(image).LoadIntoView(imageView, null, null);
        }

        /// <summary>
        /// Returns the image as a platform-specific bitmap object.
        /// </summary>
        /// <param name="image">The image component.</param>
        /// <returns>The platformin-specific bitmap.</returns>
        public static Bitmap AsBitmap(this IImage image)
        {
            return ToPlatformImage(image).GetBitmap();
        }
    }
}
