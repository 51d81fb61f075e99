/*
 * Models the session-info reply: SessionInfoResult combines the server, site and signed-in user
 * parts, and SessionInfoResponse wraps it as Result. Every field is set only in a constructor and
 * exposed read-only.
 */
namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class SessionServer
    {
        /// <summary>
        /// Has no fields, so it holds no server data.
        /// </summary>
        public SessionServer()
        {
        }
    }

    public sealed class SessionSite
    {
        readonly string name;
        readonly string urlName;

        public SessionSite(string name, string urlName)
        {
            this.name = name;
            this.urlName = urlName;
        }

        public string Name => name;
        public string UrlName => urlName;
    }

    public sealed class SessionUser
    {
        readonly string id;
        readonly string displayName;
        readonly string username;
        readonly int numberOfSites;
        readonly string userImageUrl;

        /// <summary>
        /// The image URL is optional and defaults to null; the other values are stored as given,
        /// without checks.
        /// </summary>
        public SessionUser(string id, string displayName, string username, int numberOfSites, string userImageUrl = null)
        {
            this.id = id;
            this.displayName = displayName;
            this.username = username;
            this.numberOfSites = numberOfSites;
            this.userImageUrl = userImageUrl;
        }

        public string Id => id;

        public string DisplayName => displayName;

        public string Username => username;

        public int NumberOfSites => numberOfSites;

        public string UserImageUrl => userImageUrl;
    }

    public sealed class SessionInfoResult
    {
        private readonly SessionServer server;
        private readonly SessionSite site;
        private readonly SessionUser user;

        public SessionInfoResult(SessionServer server, SessionSite site, SessionUser user, Error[] errors = null)
        {
            // Unlike the page and list results, errors go through
            // VizPortalErrorCodeMapper.MapError instead of the default mapper. If that mapper
            // returns null, nothing is thrown and the result is built without the errors.
            errors.ThrowIfPopulated(VizPortalErrorCodeMapper.MapError);

            this.server = server;
            this.site = site;
            this.user = user;
        }

        public SessionServer Server => server;
        public SessionSite Site => site;
        public SessionUser User => user;
    }

    public sealed class SessionInfoResponse
    {
        private readonly SessionInfoResult result;

        public SessionInfoResponse(SessionInfoResult result)
        {
            this.result = result;
        }

        public SessionInfoResult Result => result;
    }
}
