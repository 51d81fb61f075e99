namespace Seldavex.Mobile.Client.Http {
    using System.Net.Http;

    /// <summary>
    /// Per-request settings for the client session and the cookie manager, kept in the request's
    /// options so that they travel with it (and are copied to the requests of its redirects).
    /// </summary>
    public sealed class ClientSessionContext {
        private static readonly HttpRequestOptionsKey<ClientSessionContext> OptionsKey =
            new HttpRequestOptionsKey<ClientSessionContext>(nameof(ClientSessionContext));

        /// <summary>The request goes to a site-level sign-in or session method.</summary>
        public bool IsSiteRequest { get; set; }

        /// <summary>The host of a redirect becomes the host of every later request.</summary>
        public bool RedirectIsCustomHost { get; set; }

        /// <summary>The host of this request becomes the host of every later request.</summary>
        public bool ReadCustomHostFromRequest { get; set; }

        /// <summary>The native cookies are copied into the cookie container before sending.</summary>
        public bool NeedCookieUpdate { get; set; }

        /// <summary>The cookies are purged once the reply arrives.</summary>
        public bool NeedCookiePurge { get; set; }

        /// <summary>A 302 reply is followed by the session; when false it goes back to the caller.</summary>
        public bool AutoRedirect { get; set; } = true;

        /// <summary>Receives the workgroup session identifier set by the reply, when not null.</summary>
        public WorkgroupSessionHolder WorkgroupSessionHolder { get; set; }

        /// <summary>
        /// Returns the request's context, attaching a new one when it has none. Unless readOnly,
        /// isSiteRequest marks the context as a site request.
        /// </summary>
        public static ClientSessionContext FromRequestMessage(HttpRequestMessage request, bool readOnly = false, bool isSiteRequest = false) {
            ClientSessionContext context;
            if (!request.Options.TryGetValue(OptionsKey, out context)) {
                context = new ClientSessionContext();
                request.Options.Set(OptionsKey, context);
            }
            if (!readOnly && isSiteRequest) {
                context.IsSiteRequest = true;
            }
            return context;
        }

        public void CopyInto(ClientSessionContext destination) {
            destination.IsSiteRequest = this.IsSiteRequest;
            destination.RedirectIsCustomHost = this.RedirectIsCustomHost;
            destination.ReadCustomHostFromRequest = this.ReadCustomHostFromRequest;
            destination.NeedCookieUpdate = this.NeedCookieUpdate;
            destination.NeedCookiePurge = this.NeedCookiePurge;
            destination.AutoRedirect = this.AutoRedirect;
            destination.WorkgroupSessionHolder = this.WorkgroupSessionHolder;
        }
    }
}
