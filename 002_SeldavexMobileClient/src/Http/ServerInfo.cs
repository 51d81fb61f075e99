namespace Seldavex.Mobile.Client.Http {
    using System;

    /// <summary>
    /// The server and site one request formatter talks to. SiteIdentifier is the site's URL name
    /// ("" for the default site, null when no site is chosen yet); SitePrefix is the path that
    /// site's web pages live under ("/t/{site}", "" for the default site), replaced by the
    /// signed-in user's prefix when a sign-in reply carries one.
    /// </summary>
    public sealed class ServerInfo {
        public ServerInfo(ServerUri serverUri, string siteIdentifier) {
            if (serverUri == null) {
                throw new ArgumentNullException(nameof(serverUri));
            }

            this.BaseUri = serverUri;
            this.SiteIdentifier = siteIdentifier;
            this.SitePrefix = string.IsNullOrEmpty(siteIdentifier) ? string.Empty : "/t/" + siteIdentifier;
        }

        public Uri BaseUri { get; }

        public string SiteIdentifier { get; }

        public string SitePrefix { get; set; }
    }
}
