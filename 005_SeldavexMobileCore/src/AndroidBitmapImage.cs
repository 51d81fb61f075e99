using System;
using Seldavex.Mobile.Domain;
using Android.Content;
using Android.Widget;
using Android.Graphics;
using System.IO;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// An image that wraps a Bitmap.
    /// </summary>
    public class AndroidBitmapImage : IPlatformImage
    {
        private const int PngQualityPercent = 100;

        public DateTimeOffset ServerUpdateTime { get; }
        public bool IsDisposed { get; set; }

        // Under very heavy memory pressure without disposing this object of course, this Bitmap may be purged. 
        // Allow garbage collection without worrying about whether it's been manually disposed
        // Refer to (https://developer.android.com/topic/performance/graphics/manage-memory.html) under the section "Recycling Bitmaps"
        private Bitmap platformImage;

        /// <summary>
        /// The chained constructor runs first, so the null check happens after assignment. The
        /// update time is the current time rather than MinValue.
        /// </summary>
        public AndroidBitmapImage(Bitmap bitmap)
            :this(bitmap, DateTimeOffset.UtcNow)
        {
            if (bitmap == null) throw new System.ArgumentNullException(nameof(bitmap));
        }

        public AndroidBitmapImage(Bitmap bitmap, DateTimeOffset serverUpdateTime)
        {
            platformImage = bitmap;
            ServerUpdateTime = serverUpdateTime;
        }

        public void LoadIntoView(ImageView imageView, Action successCallback = null, Action errorCallback = null)
        {
            try
            {
                imageView.SetImageBitmap(this.AsBitmap());
            }
            catch (Exception)
            {
                if (errorCallback == null) throw;
                errorCallback();
                return;
            }
            successCallback?.Invoke();
        }

        public Bitmap GetBitmap()
        {
            // After Dispose, SafeDispose is expected to have nulled the reference, so access
            // throws.
            if (platformImage == null) throw new ObjectDisposedException(GetType().Name);
            return platformImage;
        }

        public void Save(string path)
        {
            var dirPath = System.IO.Path.GetDirectoryName(path);
            if (dirPath != null)
            {
                Directory.CreateDirectory(dirPath);
            }
            using (var dest = new System.IO.FileStream(path, System.IO.FileMode.Create, FileAccess.ReadWrite))
            {
                // PNG ignores the quality value, so the compression is lossless at 100.
                platformImage.Compress(Bitmap.CompressFormat.Png, PngQualityPercent, dest);
            }
            // The metadata is written after the image, and only the update time is kept. The
            // resize fields keep their defaults.
            AndroidImageMetadataHelper.SetMetadataForPath(new AndroidImageMetadata
            {
                ServerUpdateTime = ServerUpdateTime
            }, path);
        }

        public IImage FitTo(int width, int height)
        {
            return new AndroidBitmapImage(BitmapImageManipulation.FitTo(this, width, height), ServerUpdateTime);
        }

        public void Dispose()
        {
            // The recommendation to dispose of bitmaps now is just a recommendation
            Utilities.SafeDispose(ref platformImage);
            this.IsDisposed = true;
        }
    }
}
