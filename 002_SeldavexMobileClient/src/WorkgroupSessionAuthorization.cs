using System;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Contains authorization information for accessing a Seldavex workgroup server using Workgroup Session Server authentication.
    /// </summary>
    public sealed class WorkgroupSessionAuthorization : IAuthorization
    {
        /// <summary>
        /// Initializes a new <see cref="WorkgroupSessionAuthorization"/> value.
        /// </summary>
        /// <param name="serverUri">The address of the server.</param>
        /// <param name="workgroupSessionIdentifier">The user's workgroup session identifier, if any.</param>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="serverUri"/> is null.</exception>
        public WorkgroupSessionAuthorization(ServerUri serverUri, string workgroupSessionIdentifier)
        {
            // The session identifier may be null or empty; only the server address is required.
            if (serverUri == null)
                throw new ArgumentNullException(nameof(serverUri));

            Server = serverUri;
            WorkgroupSessionIdentifier = workgroupSessionIdentifier;
        }

        public ServerUri Server { get; }

        /// <summary>
        /// Gets the user's workgroup session identifier obtained from the logon process, if any.
        /// </summary>
        public string WorkgroupSessionIdentifier { get; }

        /// <summary>
        /// Never assigned, so this is always null.
        /// </summary>
        public string AuthenticityToken { get; }

        /// <summary>
        /// Gets the OAuth token, if using OAuth authentication
        /// </summary>
        public OAuthTokenInfo OAuthTokenInfo => null;
    }
}
