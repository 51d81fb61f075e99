using System;
using Android.Content;
using Android.Widget;
using System.IO;
using Square.Picasso;
using Android.Graphics;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Image implementation that leverages Square's Picasso library for efficient image loading.
    /// </summary>
    public class AndroidPicassoImage : IPlatformImage
    {
        /// <summary>
        /// Paths that do not start with "/" are treated as asset names and loaded from the APK's
        /// asset folder instead of the file system.
        /// </summary>
        private Context context;
        private Picasso picasso;
        private bool shouldRemoveFileAtDispose = false;
        private bool isAssetFile = false;
        private AndroidImageMetadata metadata;

        public string Path { get; }
        public DateTimeOffset ServerUpdateTime => metadata.ServerUpdateTime;

        public bool IsDisposed { get; set; }

        /// <summary>
        /// An empty path throws; a relative path marks the image as an asset. When no Picasso
        /// instance is passed, the context's default instance is used.
        /// </summary>
        public AndroidPicassoImage(Context context, string path, bool shouldRemoveFileAtDispose, AndroidImageMetadata metadata, Picasso picasso = null)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            if (path == string.Empty) throw new ArgumentException(nameof(path));

            if (!path.StartsWith("/", StringComparison.InvariantCulture))
            {
                isAssetFile = true;
            }

            this.context = context;
            this.Path = path;
            this.shouldRemoveFileAtDispose = shouldRemoveFileAtDispose;
            this.metadata = metadata;

            if (picasso != null)
            {
                this.picasso = picasso;
            }
            else
            {
                this.picasso = Picasso.With(this.context);
            }
        }

        /// <summary>
        /// Get runs a blocking load, so this must not be called on the UI thread.
        /// </summary>
        public Bitmap GetBitmap()
        {
            return LoadImageWithPicasso().Get();
        }

        public void LoadIntoView(ImageView imageView, Action successCallback = null, Action errorCallback = null)
        {
            LoadImageWithPicasso().Into(imageView, successCallback, errorCallback);
        }

        /// <summary>
        /// Every request is capped in size. An explicit resize uses the metadata's box, and
        /// otherwise the box is the factory's maximum displayable dimension. OnlyScaleDown keeps
        /// small images at their own size.
        /// </summary>
        private RequestCreator LoadImageWithPicasso()
        {
            string filePath = (isAssetFile ? "file:///android_asset/" : "file://") + Path;
            // The network cache is disabled for the request; local files are the only source.
            RequestCreator requestCreator = picasso.Load(filePath)
                .NetworkPolicy(NetworkPolicy.NoCache, NetworkPolicy.NoStore)
                .NoPlaceholder();

            if (metadata.ShouldResize)
            {
                requestCreator = requestCreator
                    .Resize(metadata.ResizeWidth, metadata.ResizeHeight)
                    .OnlyScaleDown()
                    .CenterInside();
            }
            else
            {
                // Ensure the image gets downsampled properly to fit the display, but doesn't get downsampled to
                // a lower resolution than the number of pixels available on screen.
                requestCreator = requestCreator
                    .Resize(AndroidPicassoImageFactory.MaxDisplayableImageDimension, AndroidPicassoImageFactory.MaxDisplayableImageDimension)
                    .OnlyScaleDown()
                    .CenterInside();
            }

            return requestCreator;
        }

        /// <summary>
        /// Only images that own a temporary copy delete their file and its side metadata file.
        /// Images loaded from a caller's path are never deleted here.
        /// </summary>
        public void Dispose()
        {
            if (shouldRemoveFileAtDispose)
            {
                try
                {
                    File.Delete(Path);
                    AndroidImageMetadataHelper.RemoveMetadataForPath(Path);
                }
                catch (IOException)
                {
                    // File not existing on dispose may be an acceptable/normal condition; consumers can't do anything about it.
                }
            }
            // IsDisposed is set even when deleting the file fails.
            this.IsDisposed = true;
        }

        /// <summary>
        /// Resizing is deferred. The new image has the same pixels with resize metadata, and
        /// Picasso applies the box at load time. A temporary source is first copied to a fresh temp
        /// path so that each image can delete its own file on dispose.
        /// </summary>
        public IImage FitTo(int width, int height)
        {
            string resizedPath;
            if (shouldRemoveFileAtDispose)
            {
                resizedPath = AndroidPicassoImageFactory.CreateTempImagePath();
                Save(resizedPath);
            }
            else
            {
                resizedPath = Path;
            }

            AndroidImageMetadata metadata = new AndroidImageMetadata
            {
                ShouldResize = true,
                ResizeWidth = width,
                ResizeHeight = height,
                ServerUpdateTime = ServerUpdateTime
            };

            // The copy inherits shouldRemoveFileAtDispose, so a copy made from a temp image owns
            // its new temp file.
            return new AndroidPicassoImage(context, resizedPath, shouldRemoveFileAtDispose, metadata, picasso);
        }

        /// <summary>
        /// The metadata file is written before the image data, even when the early return below
        /// skips the copy.
        /// </summary>
        public void Save(string path)
        {
            string dirPath = System.IO.Path.GetDirectoryName(path);
            if (dirPath != null)
            {
                Directory.CreateDirectory(dirPath);
            }

            AndroidImageMetadataHelper.SetMetadataForPath(metadata, path);

            // If this image was resized, the image data in memory is the resized image.
            // The underlying file needs to be updated.
            if (isAssetFile)
            {
                // Pull the asset and write it to a real file
                CopyAsset(path);
            }
            else if (Path == path && File.Exists(path))
            {
                // Nothing to do here! The image has already been saved.
                return;
            }
            else
            {
                SaveFileAtPath(path);
            }
        }

        /// <summary>
        /// The invalidated URL is the destination path. The source is loaded under its own URL.
        /// </summary>
        private void SaveFileAtPath(string path)
        {
            // Picasso caches previously loaded images with this URL.
            // Since we're overwriting the file, invalidate the cached image so when we try to resize it, we get the latest.
            picasso.Invalidate("file://" + path);

            // A resized image is written out as a lossless PNG at the resized size. Without a
            // resize, the source bytes are copied unchanged, so the file format is kept.
            if (metadata.ShouldResize)
            {
                // Loads the image and writes it to the new file path.
                Bitmap fullsizeBitmap = this.LoadImageWithPicasso().Get();

                FileStream fileStream = new FileStream(path, FileMode.Create);
                fullsizeBitmap.Compress(Bitmap.CompressFormat.Png, 100, fileStream);
                fileStream.Close();
            }
            else
            {
                // Copy the file at the new output destination
                File.Copy(this.Path, path, true /* overwrite */);
            }
        }

        /// <summary>
        /// This copies the raw asset bytes; any resize metadata is not applied to the copy.
        /// </summary>
        private void CopyAsset(string path)
        {
            using (var source = context.Assets.Open(Path))
            {
                PlatformFileFactory platformFileFactory = new PlatformFileFactory();
                using (var destination = platformFileFactory.GetFile(path, CreateOption.IfNeeded)
                    .OpenStream(OpenOption.ReadWrite).Result)
                {
                    source.CopyTo(destination);
                    destination.SetLength(destination.Position);
                }
            }
        }
    }
}
