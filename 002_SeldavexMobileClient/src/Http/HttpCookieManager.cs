/*
 * Keeps a managed CookieContainer in step with a native cookie store that subclasses reach through
 * the four abstract hooks. AddCookie writes a cookie to both stores. PrepareRequest and
 * ProcessResponse act only when the request has a ClientSessionContext. When that context asks for
 * it, PrepareRequest expires the container's cookies for the URI and reloads them from native
 * storage. ProcessResponse either purges both stores or hands Set-Cookie headers to the subclass.
 */
using System;
using System.Net;
using System.Net.Http;

namespace Seldavex.Mobile.Client.Http
{
    public abstract class HttpCookieManager : IHttpCookieManager
    {
        protected const string SetCookieHeader = "Set-Cookie";

        public HttpCookieManager(CookieContainer cookieContainer)
        {
            if (cookieContainer == null)
                throw new ArgumentNullException(nameof(cookieContainer));

            CookieContainer = cookieContainer;
        }

        public CookieContainer CookieContainer { get; }


        public void AddCookie(Uri cookieUri, string cookieName, string cookieValue)
        {
            AddNativeCookie(cookieUri, cookieName, cookieValue);
            var containerUri = (new UriBuilder(cookieUri.Scheme, cookieUri.Host, cookieUri.Port)).Uri;
            var cookie = new Cookie(cookieName, cookieValue);
            // The scheme match ignores case, so "HTTPS" also marks the cookie Secure.
            cookie.Secure = string.Equals(cookieUri.Scheme, "https", StringComparison.OrdinalIgnoreCase);
            CookieContainer.Add(containerUri, cookie);
        }

        /// <summary>
        /// Prepare request if necessary (copy the native cookies to the httpclient cookie container)
        /// </summary>
        public void PrepareRequest(HttpRequestMessage request)
        {
            var sessionContext = ClientSessionContext.FromRequestMessage(request, false);
            if (sessionContext != null && sessionContext.NeedCookieUpdate)
            {
                // Expiring first means a cookie gone from native storage does not stay in the
                // container after the copy.
                DeleteCookiesFromCookieContainer(request.RequestUri);
                CopyCookiesFromNativeStorage(request.RequestUri);
            }
        }

        /// <summary>
        /// Process response (purge the cookies if requested, otherwise update them from the response)
        /// </summary>
        public void ProcessResponse(HttpResponseMessage response, HttpRequestMessage request)
        {
            var sessionContext = ClientSessionContext.FromRequestMessage(request, false);
            if (sessionContext != null && sessionContext.NeedCookiePurge) // the ClientSessionContext indicates that this session should purge the cookies
            {
                PurgeCookies(request.RequestUri);
                // Returning here skips the Set-Cookie step, so a purge response cannot put cookies
                // back.
                return;
            }
            // The subclass is only called when the response has a RequestMessage and at least one
            // Set-Cookie header.
            if (response != null && response.RequestMessage != null && response.Headers.Contains(SetCookieHeader))
            {
                UpdateCookiesFromResponse(response);
            }
        }

        public void CopyCookiesFromNativeToContainer(Uri requestUri)
        {
            CopyCookiesFromNativeStorage(requestUri);
        }

        /// <summary>
        /// Only cookies the container matches for requestUri are marked expired; cookies for other
        /// hosts or paths stay as they are.
        /// </summary>
        private void DeleteCookiesFromCookieContainer(Uri requestUri)
        {
            foreach (Cookie cookie in CookieContainer.GetCookies(requestUri))
            {
                cookie.Expired = true;
            }
        }

        /// <summary>
        /// All native cookies are deleted, but container cookies are expired only for requestUri.
        /// </summary>
        public void PurgeCookies(Uri requestUri)
        {
            DeleteAllCookiesFromNativeStorage();
            DeleteCookiesFromCookieContainer(requestUri);
        }


        protected abstract void AddNativeCookie(Uri cookieUri, string cookieName, string cookieValue);
        protected abstract void CopyCookiesFromNativeStorage(Uri requestUri);
        protected abstract void UpdateCookiesFromResponse(HttpResponseMessage response);
        protected abstract void DeleteAllCookiesFromNativeStorage();
    }
}
