/*
 * Fetches a user's image directly from the server portal, with no caching, and turns any
 * ClientException into an ImageFetchException.
 */
namespace Seldavex.Mobile.Client
{
    using System;
    using Seldavex.Mobile.Core;
    using Seldavex.Mobile.Domain;

    /// <summary>
    /// Fetching strategy for remote image resources.
    /// </summary>
    public class UserImageFetchingStrategy : IImageFetchingStrategy<User>
    {
        public UserImageFetchingStrategy(IServerPortal serverPortal)
        {
            if (null == serverPortal)
            {
                throw new ArgumentNullException(nameof(serverPortal));
            }
            this.serverPortal = serverPortal;
        }
        
        public async System.Threading.Tasks.Task<IImage> GetImage(User user, System.Threading.CancellationToken cancellationToken, CacheFreshness cacheFreshness = CacheFreshness.Recent)
        {
            if (null == user)
            {
                throw new ArgumentNullException(nameof(user));
            }
            // The token is checked before the network call, so a token that was cancelled in
            // advance skips the request.
            cancellationToken.ThrowIfCancellationRequested();

            // Attempt to fetch the image from the server.
            try
            {
                return await this.serverPortal.GetUserImage(user, cancellationToken).ConfigureAwait(false);
            }
            catch (ClientException ex)
            {
                // Wrapping the failure as ImageFetchException lets
                // CachingUserImageFetchingStrategy catch it, log it and return a null image. Other
                // exception types are not wrapped.
                throw new ImageFetchException("Failed to fetch user image.", ex);
            }
        }

        #region Fields
        private readonly IServerPortal serverPortal;
        #endregion
    }
}
