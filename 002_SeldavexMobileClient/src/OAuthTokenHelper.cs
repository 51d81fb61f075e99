namespace Seldavex.Mobile.Client
{
    using System.Threading;
    using System.Threading.Tasks;

    public static class OAuthTokenHelper
    {
        /// <summary>
        /// Turns the stored refresh token of the client into a new token for the site, and stores it
        /// in place of the old one. Returns null when no token is stored; a refused refresh throws.
        /// </summary>
        public static async Task<OAuthTokenInfo> GetAccessToken(IOAuthClient authenticationClient, IOAuthTokenStorage tokenStorage, ServerUri serverUri, string clientIdentifier, string siteIdentifier, CancellationToken cancellationToken)
        {
            var storedToken = await tokenStorage.GetToken(serverUri, clientIdentifier, cancellationToken).ConfigureAwait(false);
            if (storedToken == null)
            {
                return null;
            }

            var token = await authenticationClient.GetTokenFromRefreshToken(serverUri, clientIdentifier, storedToken.RefreshToken, siteIdentifier, cancellationToken).ConfigureAwait(false);
            await tokenStorage.SaveToken(serverUri, token, cancellationToken).ConfigureAwait(false);
            return token;
        }
    }
}
