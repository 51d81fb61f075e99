using System;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Square.Picasso;
using Seldavex.Mobile.Domain;
using EGLConfig = Android.Opengl.EGLConfig;
using EGLSurface = Android.Opengl.EGLSurface;
using EGLContext = Android.Opengl.EGLContext;
using EGLDisplay = Android.Opengl.EGLDisplay;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Image factory that returns Picasso-compatible IPlatformImages. Because Picasso handles the image as a URI, all image files
    /// must be cached to disk at the time the Image object is created.
    /// 
    /// We utilize a single Picasso instance during the lifetime of the app that allows for an LRU-based
    /// memory cache of images.
    /// </summary>
    public class AndroidPicassoImageFactory : IImageFactory
    {
        // Even if our display density is lower, the device should be capable of rendering an image with this many pixels in each dimension
        // without downscaling the image manually - GPUs available on all current Android devices can quickly handle images of this size.
        private static readonly int defaultMaxDisplayableImageDimension = 2048;
        /// <summary>
        /// This stays 0 until the first factory is built. Before that, the display box and the
        /// loadable limit are both 0.
        /// </summary>
        public static int MaxDisplayableImageDimension { get; private set; } = 0;
        /// <summary>
        /// The load limit is twice the display limit, for example 4096 pixels when the GPU reports
        /// 2048.
        /// </summary>
        private static int MaxLoadableImageDimension => 2 * MaxDisplayableImageDimension;

        // In addition to dimension limits, we want to prevent images with too many pixels from being loaded,
        // even if they still fit within the max X and/or max Y dimensions supported by the GPU (i.e. 7800x10).
        // Outside of OutOfMemoryError, no mechanism to extract user's total memory available at runtime, so pick an arbitrary cap.
        private static readonly int MaximumLoadableImagePixelCount = 20000000;

        /// <summary>
        /// The Picasso instance and its memory cache are shared by every factory for the life of
        /// the process.
        /// </summary>
        private static Picasso picasso;
        private static LruCache cache;

        /// <summary>
        /// All temp images live in one folder so that ClearTempFolder can remove leftovers in a
        /// single call.
        /// </summary>
        private static string tempImageFolderPath = System.IO.Path.GetTempPath() + "temp-android-image/";

        private Context context;

        public AndroidPicassoImageFactory(Context context)
        {
            if (context == null) throw new System.ArgumentNullException(nameof(context));
            this.context = context;

            // The GL probe creates and tears down an EGL context, so it runs only once per
            // process.
            if (AndroidPicassoImageFactory.MaxDisplayableImageDimension == 0)
            {
                AndroidPicassoImageFactory.MaxDisplayableImageDimension = GetMaxDisplayableImageDimension();
            }

            if (picasso == null)
            {
                cache = new LruCache(this.context);
                picasso = new Picasso.Builder(DeviceAttributes.ApplicationContext).MemoryCache(cache).Build();
            }
        }
        public IImage LoadImageFromFile(string path)
        {
            if (path == null) throw new ArgumentNullException("path");
            if (path == string.Empty) throw new ArgumentException("Path cannot be empty.", "path");

            // If the file exists at a valid path, the timestamp needs to be read from disk to accurately represent the image.
            var metadata = AndroidImageMetadataHelper.GetMetadataForPath(path).Result;
            if (metadata == null)
            {
                metadata = AndroidImageMetadata.Default();
            }

            // A missing absolute file returns null instead of throwing. Asset paths skip the
            // existence check, and ImageIsTooLargeToDislay decodes nothing for them, so they
            // always pass.
            if (path.StartsWith("/", StringComparison.InvariantCulture) && !System.IO.File.Exists(path)) {
                return null;
            }
            else if (ImageIsTooLargeToDislay(path))
            {
                return null;
            }

            // false means the caller's file is never deleted on dispose.
            return new AndroidPicassoImage(context, path, false, metadata, picasso);
        }

        public IImage LoadImageFromStream(System.IO.Stream stream, DateTimeOffset serverUpdateTime, int scaleFactor = 1)
        {
            if (stream == null) throw new System.ArgumentNullException(nameof(stream));

            String path = CreateTempImagePath();

            using (var destStream = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
            {
                stream.CopyTo(destStream);
            }

            // An oversized download is deleted at once and null is returned, so no temp file is
            // left behind.
            if (ImageIsTooLargeToDislay(path)) {
                System.IO.File.Delete(path);
                return null;
            }

            var metadata = AndroidImageMetadata.UpdatedAt(serverUpdateTime);

            // Stream images own their temp file and delete it on dispose. scaleFactor is not used
            // here.
            return new AndroidPicassoImage(context, path, /* shouldRemoveFileAtDispose */ true, metadata, picasso);
        }

        public void ClearPicassoCache()
        {
            cache?.Clear();
        }

        // Temp image files can be left behind if the app crashes in certain places before they can be deleted normally.
        // This could be a huge number of files (Has been observed at 5gb in 6 hours of test usage.) so we clear this folder on next app launch.
        public static void ClearTempFolder()
        {
            if (System.IO.Directory.Exists(tempImageFolderPath))
            {
                try
                {
                    System.IO.Directory.Delete(tempImageFolderPath, recursive: true);
                }
                catch (System.IO.IOException ex)
                {
                    Analytics.Instance.Report(ex, Analytics.SeverityLevel.Warning, new System.Collections.Generic.Dictionary<AnalyticsExAttrKey, string>
                    {
                        { AnalyticsExAttrKey.FailureReason, "Failure while attempting to clear temp folder." },
                        { AnalyticsExAttrKey.ExceptionType, typeof(AndroidPicassoImageFactory).Name }
                    });
                }
            }
        }

        /// <summary>
        /// A GUID name keeps concurrent temp files from colliding.
        /// </summary>
        internal static String CreateTempImagePath()
        {
            var tempImagePath = tempImageFolderPath + Guid.NewGuid();

            // Create the containing directory
            var containingDir = System.IO.Path.GetDirectoryName(tempImagePath);
            if (containingDir != null)
            {
                System.IO.Directory.CreateDirectory(containingDir);
            }

            return tempImagePath;
        }

        // This is a powerful API because newer devices have extremely high resolution cameras that can have higher dimensions
        // than the GPU can handle, or more pixels than the user can reasonably be expected to use without clearing memory.
        // However checking image dimensions does not guarantee the app will not crash due to OutOfMemoryError.
        private bool ImageIsTooLargeToDislay(string filePath)
        {
            // Only the header is decoded, so no pixel memory is allocated. An undecodable file
            // reports dimensions that pass both checks.
            global::Android.Graphics.BitmapFactory.Options options = new BitmapFactory.Options();
            options.InJustDecodeBounds = true;
            BitmapFactory.DecodeFile(filePath, options);

            bool xYLimitsExceeded = (options.OutWidth > MaxLoadableImageDimension || options.OutHeight > MaxLoadableImageDimension);
            // The multiply is int and can overflow only above about 46341 per side, and the
            // per-side check already rejects those sizes.
            bool pixelCountExceeded = (options.OutWidth * options.OutHeight > MaximumLoadableImagePixelCount);

            return xYLimitsExceeded || pixelCountExceeded;
        }

        /// <summary>
        /// This reads GL_MAX_TEXTURE_SIZE through a throwaway 64x64 pbuffer and ES 2 context. It
        /// falls back to 2048 when no config matches or the query returns 0 or less.
        /// </summary>
        private int GetMaxDisplayableImageDimension()
        {
            EGLDisplay display = global::Android.Opengl.EGL14.EglGetDisplay(global::Android.Opengl.EGL14.EglDefaultDisplay);
            int[] version = new int[2];
            global::Android.Opengl.EGL14.EglInitialize(display, version, 0, version, 1);

            int[] attribList = new int[] { 
                global::Android.Opengl.EGL14.EglColorBufferType, global::Android.Opengl.EGL14.EglRgbBuffer,
                global::Android.Opengl.EGL14.EglLevel, 0,
                global::Android.Opengl.EGL14.EglRenderableType, global::Android.Opengl.EGL14.EglOpenglEs2Bit,
                global::Android.Opengl.EGL14.EglSurfaceType, global::Android.Opengl.EGL14.EglPbufferBit,
                global::Android.Opengl.EGL14.EglNone
            };

            var configs = new EGLConfig[1];
            var numConfigs = new int[1];
            global::Android.Opengl.EGL14.EglChooseConfig(display, attribList, 0, configs, 0, 1, numConfigs, 0);
            if (numConfigs[0] == 0)
            {
                global::Android.Opengl.EGL14.EglTerminate(display);
                return AndroidPicassoImageFactory.defaultMaxDisplayableImageDimension;
            }

            var config = configs[0];
            int[] surfaceAttrs = new int[] {
                global::Android.Opengl.EGL14.EglWidth, 64,
                global::Android.Opengl.EGL14.EglHeight, 64,
                global::Android.Opengl.EGL14.EglNone
            };
            var surface = global::Android.Opengl.EGL14.EglCreatePbufferSurface(display, config, surfaceAttrs, 0);

            int[] ctxAttrs = new int[]
            {
                global::Android.Opengl.EGL14.EglContextClientVersion, 2,
                global::Android.Opengl.EGL14.EglNone
            };
            var ctx = global::Android.Opengl.EGL14.EglCreateContext(display, config, global::Android.Opengl.EGL14.EglNoContext, ctxAttrs, 0);
            global::Android.Opengl.EGL14.EglMakeCurrent(display, surface, surface, ctx);

            int[] maxSizeArray = new int[1];
            global::Android.Opengl.GLES10.GlGetIntegerv(global::Android.Opengl.GLES10.GlMaxTextureSize, maxSizeArray, 0);

            // The context is released and destroyed before termination so that the probe leaves no
            // EGL state bound to this thread.
            global::Android.Opengl.EGL14.EglMakeCurrent(display, global::Android.Opengl.EGL14.EglNoSurface, global::Android.Opengl.EGL14.EglNoSurface, global::Android.Opengl.EGL14.EglNoContext);
            global::Android.Opengl.EGL14.EglDestroySurface(display, surface);
            global::Android.Opengl.EGL14.EglDestroyContext(display, ctx);
            global::Android.Opengl.EGL14.EglTerminate(display);

            if (maxSizeArray[0] > 0)
            {
                return maxSizeArray[0];
            }

            return AndroidPicassoImageFactory.defaultMaxDisplayableImageDimension;
        }
    }
}
