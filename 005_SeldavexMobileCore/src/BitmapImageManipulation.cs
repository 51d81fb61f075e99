using System;
using Android.Graphics;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Utility class for performing various resizing and cropping operations on images while maintaining their aspect ratio.
    /// </summary>
    public static class BitmapImageManipulation
    {
        /// <summary>
        /// Requested width/height must lie between 2/3 and 4, inclusive, for example 400x100 or
        /// 200x300.
        /// </summary>
        public static readonly float WidthToHeightAspectRatioMax = 4.0f;
        public static readonly float WidthToHeightAspectRatioMin = (2.0f / 3.0f);

        /// <summary>
        /// Returns a copy of sourceImage that has been resized and cropped to be exactly the size dimensions specified while maintaining it's aspect ratio
        /// (bounded below and above by (2/3) & 4 respectively). Resizing to values outside this range of aspect ratios will throw an exception.
        /// If the size requested is larger than the source image, no cropping will be performed, and the image will not be resized.
        /// </summary>
        /// <param name="sourceImage">The image to be resized and cropped.</param>
        /// <param name="width">The width at which to resize the image.</param>
        /// <param name="height">The height at which to resize the image.</param>
        public static Bitmap FitTo(IPlatformImage sourceImage, int width, int height)
        {
            ValidateInputs(sourceImage, width, height);
            
            var sourceBitmap = sourceImage.AsBitmap();

            // If the source image is already smaller than the new dimensions, return a copy.
            if (sourceBitmap.Width <= width && sourceBitmap.Height <= height)
            {
                return sourceBitmap.Copy(sourceBitmap.GetConfig(), isMutable:false);
            }

            float imageWidth = sourceBitmap.Width;
            float imageHeight = sourceBitmap.Height;

            // cast the ratios up to float when calculating them so that their un-rounded values can be compared.
            float originalImageAspectRatio = imageWidth / imageHeight;
            float newAspectRatio = ((float)width) / ((float)height);

            // Reject requested aspect ratios outside the supported range.
            if (newAspectRatio < WidthToHeightAspectRatioMin || WidthToHeightAspectRatioMax < newAspectRatio) {
                throw new ArgumentOutOfRangeException("Ratio of requested width:height is outside allowable range (WidthToHeightAspectRatioMin < width/height < WidthToHeightAspectRatioMax)");
            }
            
            // Wider than 4:1, for example 1000x100 at ratio 10: scale so the height is width/4,
            // then crop the width from the left.
            if (originalImageAspectRatio > WidthToHeightAspectRatioMax)  // scale *down* image so that its height is equal to target height
            {
                if (imageHeight * WidthToHeightAspectRatioMax > width)
                {  
                    // Target 200x100 gives scaledHeight 50 and scaledWidth 500, and the crop is
                    // 200x50.
                    float scaledHeight = width / WidthToHeightAspectRatioMax;
                    float scaledWidth = scaledHeight * originalImageAspectRatio;

                    using (var resizedImage = Bitmap.CreateScaledBitmap(sourceBitmap, checked((int)Math.Round(scaledWidth)), checked((int)Math.Round(scaledHeight)), isMutable: true))
                    {
                        // The crop keeps the scaled height, so the result can be shorter than the
                        // requested height.
                        return Bitmap.CreateBitmap(resizedImage, 0, 0, width, resizedImage.Height);
                    }
                }
                // the image height is already smaller than the target, so resizing down to max aspect ratio will actually *increase image size.  We don't want that, so we
                // just crop it and return it.
                else 
                {
                    // Kept at full height, only the width is cut; this assumes width is at most
                    // the source width.
                    return Bitmap.CreateBitmap(sourceBitmap, 0, 0, width, sourceBitmap.Height);
                }
            }
            else if (originalImageAspectRatio < WidthToHeightAspectRatioMin) // scale *down* so that the width is equal to the target width
            {
                if (imageWidth / WidthToHeightAspectRatioMin > height)
                {
                    // need to pull these out into variables so that their unrounded values can be used to calculate further values later.
                    float scaledWidth = height * WidthToHeightAspectRatioMin;
                    float scaledHeight = scaledWidth / originalImageAspectRatio;

                    using (var resizedImage = Bitmap.CreateScaledBitmap(sourceBitmap, checked((int)Math.Round(scaledWidth)), checked((int)Math.Round(scaledHeight)), isMutable: true))
                    {
                        return Bitmap.CreateBitmap(resizedImage, 0, 0, resizedImage.Width, height);
                    }
                } 
                // the image width is already smaller than the target, so resizing down to the min aspect ratio will actually increase image size. We don't want that
                // so we simply crop it instead.
                else 
                {
                    // Kept at full width, only the height is cut.
                    return Bitmap.CreateBitmap(sourceBitmap, 0, 0, sourceBitmap.Width, height);
                }
            }

            // conditions other than the ones mentioned above cover both scaling up and down that would *not* violate the 'cropping to target aspect ratio' that
            // we're supposed to be performing, so we simply return the image that we've scaled down with one of the other methods to maintain its ratio.
            return ScaleDownToFit(sourceBitmap, width, height);
        }

        private static Bitmap ScaleDownToFit(Bitmap sourceImage, int width, int height)
        {
            ValidateInputs(sourceImage, width, height);

            float sourceAspectRatio = ((float)sourceImage.Width) / ((float)sourceImage.Height);
            float targetAspectRatio = ((float)width) / ((float)height); 

            // if the source image is already smaller than the new dimensions, simply  return a copy.
            if (sourceImage.Width <= width && sourceImage.Height <= height) {
                return sourceImage.Copy(sourceImage.GetConfig(), isMutable:false);
            }

            // When the target is relatively wider, height is the limit. For a 1000x500 source into
            // 400x100, the width becomes floor(100*2)=200, giving 200x100.
            if (targetAspectRatio > sourceAspectRatio)
            {
                float scaledWidth = height * sourceAspectRatio;
                // Floor keeps the scaled side from going past the target.
                return Bitmap.CreateScaledBitmap(sourceImage, checked((int)Math.Floor(scaledWidth)), height, isMutable: true);
            }
            else
            {
                float scaledHeight = width / sourceAspectRatio;
                return Bitmap.CreateScaledBitmap(sourceImage, width, checked((int)Math.Floor(scaledHeight)), isMutable: true);
            }
        }

        private static void ValidateInputs (Object sourceImage, int width, int height){
            if (sourceImage == null)
            {
                throw new ArgumentNullException("sourceImage");
            }
            // Zero or negative sizes are rejected, which also keeps the ratio division well
            // defined.
            if (width < 1)
            {
                throw new ArgumentOutOfRangeException("width", width, "Supplied width must be greater than zero.");
            }
            if (height < 1)
            {
                throw new ArgumentOutOfRangeException("height", height, "Supplied height must be greater than zero.");
            }
        }
    }
}
