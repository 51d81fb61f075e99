namespace Seldavex.Mobile.Client.Http {
    using System;

    public static class UriBuilderExtensions {
        /// <summary>
        /// Joins the path with one slash, e.g. "/a/" + "/b" gives "/a/b".
        /// </summary>
        public static void AppendToPath(this UriBuilder uriBuilder, string path) {
            uriBuilder.Path = uriBuilder.Path.TrimEnd('/') + "/" + path.TrimStart('/');
        }

        /// <summary>
        /// Appends the query text as it stands, after an '&amp;' when a query is already present.
        /// </summary>
        public static void AppendQuery(this UriBuilder uriBuilder, string query) {
            var currentQuery = uriBuilder.Query.TrimStart('?');
            uriBuilder.Query = currentQuery.Length == 0 ? query : currentQuery + "&" + query;
        }

        /// <summary>
        /// Appends name=value with both parts escaped.
        /// </summary>
        public static void AppendNameValuePairToQuery(this UriBuilder uriBuilder, string name, string value) {
            uriBuilder.AppendQuery(Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value));
        }
    }
}
