using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client.Http;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Contains all the relevant server session information for a user.
    /// </summary>
    /// <remarks>
    /// Implementations implement a server portal for a given protocol (for example, http or http.legacy).
    /// The server session includes OriginalServer, EffectiveServer, AuthenticityToken, and the server's AuthenticityToken or an OAuth token.
    /// Any of these properties may be updated by various means, for example, login, EnrollDevice, and receiving a redirect on every outgoing request.
    /// 
    /// A given IServerPortalSession will remain active until it is actively disposed as the user may have multiple capacity workbooks open.
    /// Each workbook, and session changes to that workbook are stored separately, and the IServerPortalSession remains
    /// shared because the same session needs to be used with all capacity workbooks.
    ///
    /// After any session activity that could modify the server session (such as login, EnrollDevice, and on any outgoing request),
    /// the server session is saved so it can be restored in subsequent sessions per ISavedSession.
    ///
    /// implementations must avoid referencing this.IServerPortalSession which will always be null and will lead to infinite recursion.
    /// </remarks> 
    public interface IServerPortalSession : IServerPortalFactory
    {
        /// <summary>
        /// The original server stays what the user entered. The effective server can change after
        /// redirects.
        /// </summary>
        ServerUri OriginalServer { get; }
        ServerUri EffectiveServer { get; }
        AuthInfo AuthInfo { get; }
        /// <summary>
        /// The user is settable, because it is updated after login.
        /// </summary>
        AuthenticatedUser User { get; set; }
        
        IHttpClientSession HttpClientSession { get; }

        /// <summary>
        /// Creates a portal limited to credential operations, for the given site or the default
        /// site.
        /// </summary>
        ICredentialsServerPortal CreateCredentialsServerPortal(string siteIdentifier = null);

        /// <summary>
        /// Performs authentication for this session
        /// </summary>
        /// <returns>AuthenticationResult containing the autheticated user</returns>
        Task<AuthenticationResult> AuthenticateSession(CancellationToken cancellationToken, string siteIdentifier = null, string username = null);

        /// <summary>
        /// Issues a "serverinfo" request and retrieves authentication info
        /// for the server session.
        /// </summary>
        /// <param name="username">Username to pass</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Server authentication information to use in next step</returns>
        Task<AuthInfo> GetSiteAuthenticationInfo(string username, CancellationToken cancellationToken);
    }
}
