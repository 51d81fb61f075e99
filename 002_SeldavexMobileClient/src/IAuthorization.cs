namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Defines the object conveying authorization for interacting with a Seldavex server.
    /// </summary>
    public interface IAuthorization
    {
        /// <summary>
        /// Seldavex server this authorization pertains to.
        /// </summary>
        ServerUri Server { get; }

        /// <summary>
        /// The workgroup session identifier for this authorization.
        /// </summary>
        string WorkgroupSessionIdentifier { get; }

        /// <summary>
        /// The OAuthTokenInfo for this authorization.
        /// </summary>
        OAuthTokenInfo OAuthTokenInfo { get; }

        /// <summary>
        /// Corresponds to server.authenticityToken or the server's AntiForgeryToken HTML property.
        /// </summary>
        string AuthenticityToken { get; }
    }
}
