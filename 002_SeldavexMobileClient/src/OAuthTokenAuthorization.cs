using System;
namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Represents OAuth authentication information.
    /// </summary>
    public sealed class OAuthTokenAuthorization : IAuthorization
    {
        /// <summary>
        /// Initializes a new <see cref="OAuthTokenAuthorization"/> object. 
        /// </summary>
        /// <exception cref="ArgumentNullException"> Thrown if either parameter is null.</exception>
        public OAuthTokenAuthorization(ServerUri serverUri, OAuthTokenInfo tokenInfo)
        {
            // Both arguments are required; the token info has already checked its own strings in
            // its constructor.
            if (serverUri == null)
                throw new ArgumentNullException(nameof(serverUri));

            if (tokenInfo == null)
                throw new ArgumentNullException(nameof(tokenInfo));

            Server = serverUri;
            OAuthTokenInfo = tokenInfo;
        }

        /// <summary>
        /// The address of the server.
        /// </summary>
        public ServerUri Server { get; }

        /// <summary>
        /// The actual token this value provides authorization for.
        /// </summary>
        public OAuthTokenInfo OAuthTokenInfo { get; }

        /// <summary>
        /// Will always be null as this class does not support WSS tokens.
        /// </summary>
        public string WorkgroupSessionIdentifier => null;

        /// <summary>
        /// Will always be null as this class does not support WSS tokens.
        /// </summary>
        public string AuthenticityToken => null;
    }
}
