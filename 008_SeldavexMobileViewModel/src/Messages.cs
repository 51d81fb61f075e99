using System;
using System.Threading.Tasks;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;

namespace Seldavex.Mobile.ViewModel
{
    /// <summary>
    /// Message to request that the pick server coordinator ask the user for a server name.
    /// </summary>
    public sealed class PickServerMessage
    {
        /// <summary>
        /// The session the server picker should use while no server is chosen yet.
        /// </summary>
        public IHttpClientSession HttpSession { get; }
        /// <summary>
        /// Completing this source with connection info resumes
        /// AuthenticationController.ShowConnectionStep; leaving it pending blocks the flow until
        /// the token is cancelled.
        /// </summary>
        public TaskCompletionSource<ServerPortalConnectionInfo> TaskCompletion { get; }

        public PickServerMessage(IHttpClientSession httpSession, TaskCompletionSource<ServerPortalConnectionInfo> taskCompletion)
        {
            HttpSession = httpSession;
            TaskCompletion = taskCompletion;
        }
    }

    /// <summary>
    /// Message to notify that we need local auth credentials to proceed.
    /// </summary>
    public sealed class NeedLocalCredentialsMessage
    {
        public ServerUri ServerUri { get; }
        public string Username { get; }
        /// <summary>
        /// The handler completes this source with the user's input to continue authentication.
        /// </summary>
        public TaskCompletionSource<AuthInputResult<LocalCredentials>> TaskCompletion { get; }

        public NeedLocalCredentialsMessage(ServerUri serverUri, string username, TaskCompletionSource<AuthInputResult<LocalCredentials>> taskCompletion)
        {
            ServerUri = serverUri;
            Username = username;
            TaskCompletion = taskCompletion;
        }
    }

    /// <summary>
    /// Message to notify that we need saml a auth credentials to proceed.
    /// </summary>
    public sealed class NeedSamlCredentialsMessage
    {
        public ServerUri ServerUri { get; }
        public Uri PreauthenticationUrl { get; }
        /// <summary>
        /// The handler completes this with the result of the SAML sign-in started from
        /// PreauthenticationUrl.
        /// </summary>
        public TaskCompletionSource<AuthInputResult<Uri>> TaskCompletion { get; }

        public NeedSamlCredentialsMessage(ServerUri serverUri, Uri preauthenticationUrl, TaskCompletionSource<AuthInputResult<Uri>> taskCompletion)
        {
            ServerUri = serverUri;
            PreauthenticationUrl = preauthenticationUrl;
            TaskCompletion = taskCompletion;
        }
    }
    /// <summary>
    /// Message to notify that we need saml a auth credentials to proceed.
    /// </summary>
    public sealed class NeedSamlForSiteCredentialsMessage
    {
        public ServerUri ServerUri { get; }
        public Uri PreauthenticationUrl { get; }
        /// <summary>
        /// Same shape as NeedSamlCredentialsMessage, as a separate type so handlers can tell the
        /// two cases apart.
        /// </summary>
        public TaskCompletionSource<AuthInputResult<Uri>> TaskCompletion { get; }

        public NeedSamlForSiteCredentialsMessage(ServerUri serverUri, Uri preauthenticationUrl, TaskCompletionSource<AuthInputResult<Uri>> taskCompletion)
        {
            ServerUri = serverUri;
            PreauthenticationUrl = preauthenticationUrl;
            TaskCompletion = taskCompletion;
        }
    }
}
