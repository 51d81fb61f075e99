/*
 * Holds validated pixel dimensions and a scale factor for a device screen, and derives image
 * heights from widths with fixed aspect ratios. GetImageMetricsForDevice puts the dimensions in
 * the orientation tested for each device kind before building the metrics.
 */
using System;

namespace Seldavex.Mobile.Core
{
    public class ImageMetrics
    {
        public const double ImageAspectRatioRectangle = 58.0 / 77.0; //data set from V1 JS Client for cropping
        public const double ImageAspectRatioRectangleForPhoneGallery = 1.2;  // iPhone Portrait Gallery aspect ratio
        public const double ImageAspectRatioSquare = 1.0; //data set from V1 JS Client for cropping

        public int Width { get; }
        public int Height { get; }
        public double ScaleFactor { get;  }

        /// <summary>
        /// Zero is accepted for every argument; only negative values throw.
        /// </summary>
        public ImageMetrics(int width, int height, double scaleFactor)
        {
            if (width < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(width), "width cannot be negative");
            }
            if (height < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(height), "height cannot be negative");
            }
            if (scaleFactor < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(scaleFactor), "scaleFactor cannot be negative");
            }

            this.Width = width;
            this.Height = height;
            this.ScaleFactor = scaleFactor;
        }

        public static ImageMetrics GetImageMetricsForDevice(int width, int height, double scaleFactor, bool isTablet)
        {
            int newWidth, newHeight;

            // Example: a phone given 1920 by 1080 gets width 1080 and height 1920; a tablet given
            // the same gets width 1920 and height 1080.
            if (!isTablet)
            {
                // phone is tested as portrait
                newWidth = Math.Min(width, height);
                newHeight = Math.Max(width, height);
            }
            else
            {
                // pad is tested as landscape
                newWidth = Math.Max(width, height);
                newHeight = Math.Min(width, height);
            }
            return new ImageMetrics(newWidth, newHeight, scaleFactor);
        }

        public static double GetImageLargeHeight(double width, bool isPhoneGalleryPortrait)
        {
            var ImageAspectRatio = isPhoneGalleryPortrait ? ImageAspectRatioRectangleForPhoneGallery : ImageAspectRatioRectangle;
            // Rounds down to whole pixels. Example: width 320 with the rectangle ratio gives 320 *
            // 58 / 77 = 241.04, so 241.
            return Math.Floor(width * ImageAspectRatio);
        }

        public static double GetImageMaxHeight(double width)
        {
            // Always uses the rectangle ratio, whatever the gallery mode.
            return Math.Floor(width * ImageAspectRatioRectangle);
        }
    }
}
