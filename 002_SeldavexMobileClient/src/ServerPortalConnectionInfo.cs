namespace Seldavex.Mobile.Client
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Seldavex.Mobile.Core;

    /// <summary>
    /// Server portal information streamlined for minimal portal access via the slim client.
    /// </summary>
    public sealed class ServerPortalConnectionInfo
    {
        /// <summary>
        /// Gets the authentication info.
        /// </summary>
        /// <value>The auth info.</value>
        public Http.AuthInfo AuthInfo { get; }

        /// <summary>
        /// Gets the server URI.
        /// </summary>
        /// <value>The server URI.</value>
        public ServerUri ServerUri { get; }

        /// <summary>
        /// Gets the effective server URI.
        /// </summary> 
        /// <value>The server URI or proxied server URI, if configured.</value> 
        public ServerUri EffectiveServerUri { get; }
        
        /// <summary>
        /// May be null; sessions can be built before user info is known.
        /// </summary>
        public AuthenticatedUser User { get; }

        /// <summary>
        /// May be null until a site is chosen; restoring a session relies on this to look up the
        /// site elsewhere.
        /// </summary>
        public Site Site { get; }

        /// <summary>
        /// Gets the site list.
        /// </summary>
        /// <value>The sites.</value>
        [JsonConverter(typeof(ConcreteListTypeConverter<Site>))]
        public IReadOnlyList<Site> SiteList { get; }
        
        /// <summary>Initializes a new instance of the <see cref="ServerPortalConnectionInfo"/> class.</summary>
        /// <param name="authInfo">The authentication info.</param>
        /// <param name="serverUri">The server URI.</param>
        /// <param name="effectiveServerUri">The effective server URI.</param>
        /// <param name="user">Information about the user.</param>
        /// <param name="site">Current site.</param>
        /// <param name="siteList">List of sites</param>
        public ServerPortalConnectionInfo(Http.AuthInfo authInfo, ServerUri serverUri, ServerUri effectiveServerUri = null, AuthenticatedUser user = null, Site site = null, IReadOnlyList<Site> siteList = null)
        {
            if (authInfo == null)
            {
                throw new ArgumentNullException("authInfo");
            }

            if (serverUri == null)
            {
                throw new ArgumentNullException("serverUri");
            }

            this.AuthInfo = authInfo;
            this.ServerUri = serverUri;
            // Defaults to the server URI so consumers can always use the effective URI without a
            // null check.
            this.EffectiveServerUri = effectiveServerUri ?? serverUri;
            this.User = user;
            this.Site = site;
            // Never null; a missing list becomes an empty array.
            this.SiteList = siteList ?? new Site[0];
        }

        #region Convenience property helpers

        /// <summary>
        /// Returns a new instance with everything else unchanged; this object is not modified.
        /// </summary>
        public ServerPortalConnectionInfo ChangeSite(Site site)
        {
            if (site == null)
            {
                throw new ArgumentNullException("site");
            }

            return new ServerPortalConnectionInfo(this.AuthInfo, this.ServerUri, this.EffectiveServerUri, this.User, site, this.SiteList);
        }

        /// <summary>
        /// Returns a new instance with everything else unchanged; this object is not modified.
        /// </summary>
        public ServerPortalConnectionInfo UpdateUser(AuthenticatedUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            return new ServerPortalConnectionInfo(this.AuthInfo, this.ServerUri, this.EffectiveServerUri, user, this.Site, this.SiteList);
        }

        #endregion
    }
}
