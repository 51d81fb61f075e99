/*
 * Decodes image files, app assets and streams into AndroidBitmapImage wrappers for the
 * IImageFactory interface. Absolute paths are decoded from disk and stamped with the server update
 * time kept in a sidecar metadata file; asset images take the current time and stream images take
 * the caller's time. The decode options set once in the constructor apply only to stream loads. An
 * out-of-memory error during decoding is logged and followed by a forced collection, and the load
 * returns null, as does any decode that yields no bitmap.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using System;
using Seldavex.Mobile.Domain;
using Android.Util;
using Seldavex.Mobile.Core.Logging;
using System.Runtime.CompilerServices;

namespace Seldavex.Mobile.Core
{
    public class AndroidBitmapImageFactory : IImageFactory
    {
        private readonly Context context;
        private BitmapFactory.Options options;

        public AndroidBitmapImageFactory(Context context)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            this.context = context;

            // Tablets on SDK 21 or lower decode streams as RGB_565, two bytes per pixel instead of
            // the default four, which halves bitmap memory; on other devices options stays null
            // and the platform defaults apply.
            if (DeviceAttributes.IsTablet() && (int)Build.VERSION.SdkInt <= 21)
            {
                options = new BitmapFactory.Options();
                options.InPreferredConfig = Bitmap.Config.Rgb565;
            }
        }
        public IImage LoadImageFromFile(String filename)
        {
            if (filename == null) throw new ArgumentNullException("filename");
            if (filename == string.Empty) throw new ArgumentException("Filename cannot be empty.", "filename");
            try
            {
                // A leading slash marks a filesystem path; anything else is opened as an asset
                // bundled with the app, and that image is stamped with the current UTC time.
                if (filename.StartsWith("/"))
                {
                    Bitmap bitmap = BitmapFactory.DecodeFile(filename);
                    if (bitmap != null)
                    {
                        var updatedAt = GetServerUpdateTime(filename);

                        return new AndroidBitmapImage(bitmap, updatedAt);
                    }
                }
                else
                {
                    using (var source = context.Assets.Open(filename))
                    {
                        if (source != null)
                        {
                            var bitmap = BitmapFactory.DecodeStream(source);
                            source.Dispose();
                            if (bitmap != null) return new AndroidBitmapImage(bitmap);
                        }
                    }
                }
            }
            catch (Java.Lang.OutOfMemoryError)
            {
                // Only OutOfMemoryError is caught here; the forced collection tries to free memory
                // for later loads, while this call still returns null.
                Log.Error(nameof(AndroidBitmapImageFactory), "Out of memory on LoadImageFromFile, calling GC.Collect to attempt recovery");
                GC.Collect();
            }
            return null;
        }

        public IImage LoadImageFromStream(System.IO.Stream stream, DateTimeOffset serverUpdateTime = default(DateTimeOffset), int scaleFactor = 1)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            try
            {
                var bitmap = BitmapFactory.DecodeStream(stream, null, options);
                if (bitmap != null) {
                    // An omitted update time becomes DateTimeOffset.MinValue, the same value
                    // GetServerUpdateTime uses when no metadata exists.
                    var updatedAt = serverUpdateTime == default(DateTimeOffset) ? DateTimeOffset.MinValue : serverUpdateTime;
                    return new AndroidBitmapImage(bitmap, updatedAt);
                }
            }
            catch (Java.Lang.OutOfMemoryError)
            {
                Log.Error(nameof(AndroidBitmapImageFactory), "Out of memory on LoadImageFromStream, calling GC.Collect to attempt recovery");
                GC.Collect();
            }
            return null;
        }

        private void LogException(Exception ex, [CallerMemberName] string context = null)
        {
            var logger = Logger.Instance;
            logger.Log(GetType().Name,
                       LogLevel.Error,
                       context,
                       $"Exception: {ex}");
        }

        private DateTimeOffset GetServerUpdateTime(string path)
        {
            // Blocks on the asynchronous metadata read; a missing or unreadable .meta file yields
            // null, which maps to MinValue.
            var serverUpdateTime = AndroidImageMetadataHelper.GetMetadataForPath(path).Result;
            if (serverUpdateTime == null) {
                return DateTimeOffset.MinValue;
            }
            return serverUpdateTime.ServerUpdateTime;
        }
    }
}
