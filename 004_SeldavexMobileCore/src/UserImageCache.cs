/*
 * Saves and loads per-user images as PNG-named files under a cache root. The path for a user is
 * the root joined with user{id}.png, and loading goes through the injected IImageFactory.
 */
using System;
using System.IO;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Core
{
    public class UserImageCache
    {
        private const string FileNameFormat = "user{0}.png";

        private readonly IImageFactory imageFactory;
        private readonly string imageFilePathFormat;

        public UserImageCache(IImageFactory imageFactory, string imageCacheRoot)
        {
            if (imageFactory == null)
            {
                throw new ArgumentNullException(nameof(imageFactory));
            }
            if (imageCacheRoot == null)
            {
                throw new ArgumentNullException(nameof(imageCacheRoot));
            }
            this.imageFactory = imageFactory;
            // Combined once here; the {0} placeholder is filled per call. Example: root /cache and
            // user 42 give /cache/user42.png.
            this.imageFilePathFormat = Path.Combine(imageCacheRoot, FileNameFormat);
        }

        public void SaveImage(string userId, IImage image)
        {
            if (userId == null)
            {
                throw new ArgumentNullException(nameof(userId));
            }
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image));
            }

            var path = string.Format(imageFilePathFormat, userId);
            image.Save(path);
        }

        public IImage GetImage(string userId)
        {
            if (userId == null)
            {
                throw new ArgumentNullException(nameof(userId));
            }

            var path = string.Format(imageFilePathFormat, userId);
            // Returns whatever the factory yields; with NullImageFactory that is always null.
            return imageFactory.LoadImageFromFile(path);
        }
    }
}
