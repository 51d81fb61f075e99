namespace Seldavex.Mobile.Client.Http {
    using System;
    using System.Collections.Generic;
    using System.Net.Http;

    /// <summary>
    /// Receives the workgroup session identifier that the server sets, as the
    /// workgroup_session_id cookie, while one request (and its redirects) is answered.
    /// </summary>
    public sealed class WorkgroupSessionHolder {
        public const string CookieName = "workgroup_session_id";

        public string WorkgroupSessionIdentifier { get; set; }

        /// <summary>
        /// Keeps the value of the last workgroup_session_id Set-Cookie header of the response, if any.
        /// </summary>
        public void ReadSessionCookie(HttpResponseMessage response) {
            IEnumerable<string> setCookies;
            if (!response.Headers.TryGetValues("Set-Cookie", out setCookies)) {
                return;
            }

            foreach (var setCookie in setCookies) {
                var pair = setCookie.Split(';')[0].Split(new[] { '=' }, 2);
                if (pair.Length == 2 && string.Equals(pair[0].Trim(), CookieName, StringComparison.Ordinal) && pair[1].Trim().Length > 0) {
                    this.WorkgroupSessionIdentifier = pair[1].Trim();
                }
            }
        }
    }
}
