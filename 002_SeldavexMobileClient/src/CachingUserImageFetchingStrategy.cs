/*
 * Serves user images through a cache keyed by the string form of the user identifier, and calls
 * the wrapped fetching strategy only on a miss. On a miss the fetched image is written through the
 * save delegate, disposed, and then read back through the get delegate, so the caller receives the
 * copy taken from the cache. IO failures from either delegate become ImageFetchException, and
 * ProcessImageRequest catches and logs those, so a failed fetch or cache step yields null instead
 * of an exception.
 */
namespace Seldavex.Mobile.Client
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Seldavex.Mobile.Core;
    using Seldavex.Mobile.Domain;

    /// <summary>
    /// Caching fetching strategy for user image resources.
    /// </summary>
    public class CachingUserImageFetchingStrategy : ICachingImageFetchingStrategy<User>
    {
        private readonly IImageFetchingStrategy<User> imageFetchingStrategy;
        private Func<string, IImage> getImageFromCache;
        private Action<string, IImage> saveImageToCache;

        public CachingUserImageFetchingStrategy(IImageFetchingStrategy<User> imageFetchingStrategy, 
                                                Func<string, Seldavex.Mobile.Domain.IImage> getImageFromCache,
                                                Action<string, IImage> saveImageToCache)
        {
            if(null == imageFetchingStrategy)
            {
                throw new ArgumentNullException(nameof(imageFetchingStrategy));
            }
            if (null == getImageFromCache)
            {
                throw new ArgumentNullException(nameof(getImageFromCache));
            }
            if (null == saveImageToCache)
            {
                throw new ArgumentNullException(nameof(saveImageToCache));
            }
            this.imageFetchingStrategy = imageFetchingStrategy;
            this.getImageFromCache = getImageFromCache;
            this.saveImageToCache = saveImageToCache;
        }

        /// <summary>
        /// Cancellation is checked once, before any cache access. An OperationCanceledException
        /// from the inner fetch is not an ImageFetchException, so it propagates to the caller.
        /// </summary>
        async Task<IImage> ProcessImageRequest(User user,
            System.Threading.CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            IImage cachedImage = null;
            try
            {
                // A cache hit is returned at once. An ImageFetchException thrown here skips the
                // fetch entirely and leaves cachedImage null.
                cachedImage = this.TryGetImageFromCache(user.Identifier.ToString());
                if (null == cachedImage)
                {
                    // Fetch the image from the server.
                    using (var fetchedImage = await imageFetchingStrategy.GetImage(user, cancellationToken).ConfigureAwait(false))
                    {
                        // Write the image to the cache.
                        try
                        {
                            // The save has to finish before the using block disposes fetchedImage,
                            // which is why the method reads the cache again instead of returning
                            // this instance.
                            this.saveImageToCache(user.Identifier.ToString(), fetchedImage);
                        }
                        catch (IOException ex)
                        {
                            throw new ImageFetchException("Failed to save user image to cache.", ex);
                        }
                    }

                    // Retrieve the image from the cache.
                    cachedImage = this.TryGetImageFromCache(user.Identifier.ToString());
                }
            }
            catch (ImageFetchException ex)
            {
                // The exception is logged and swallowed. cachedImage is still null unless the
                // first cache read succeeded, so for example an IOException from the save delegate
                // gives the caller null, not an exception.
                Log.Error(this, "Failed to fetch user image", ex);
            }
            return cachedImage;
        }

        #region ICachingImageFetchingStrategy

        /// <returns>The image.</returns>
        /// <inheritdoc/>
        public async Task<IImage> GetImage(User user, System.Threading.CancellationToken cancellationToken, CacheFreshness cacheFreshness = CacheFreshness.Recent)
        {
            if(null == user)
            {
                throw new ArgumentNullException(nameof(user));
            }
            return await ProcessImageRequest(user, cancellationToken).ConfigureAwait(false);
        }

        /// <returns>The cached image or <c>null</c>.</returns>
        /// <inheritdoc/>
        public IImage GetCachedImage(User user)
        {
            if (null == user)
            {
                throw new ArgumentNullException(nameof(user));
            }
            // Unlike GetImage, this does not catch the ImageFetchException raised by a cache IO
            // failure, so it reaches the caller.
            return TryGetImageFromCache(user.Identifier.ToString());
        }

        #endregion
        #region Private

        /// <summary>
        /// Tries to get an image from the cache and packages IO exceptions with ImageFetchException.
        /// </summary>
        /// <returns>The cached image or <c>null</c>.</returns>
        /// <param name="userId">User id.</param>
        /// <exception cref="ImageFetchException">Failed to retrieve user image from cache.</exception>
        private IImage TryGetImageFromCache(string userId)
        {
            // Only IOException is wrapped. Any other exception from the delegate passes through
            // unchanged.
            try
            {
                return this.getImageFromCache(userId);
            }
            catch (IOException ex)
            {
                throw new ImageFetchException("Failed to retrieve user image from cache.", ex);
            }
        }

        #endregion
    }
}
