/*
 * Declares cookie handling built around a CookieContainer: adding a named cookie for a URI,
 * preparing outgoing requests, processing each response with its request, and purging or copying
 * cookies for a URI.
 */
using System;
using System.Net;
using System.Net.Http;

namespace Seldavex.Mobile.Client.Http
{
    public interface IHttpCookieManager
    {
        CookieContainer CookieContainer { get; }

        void AddCookie (Uri cookieUri, string cookieName, string cookieValue);

        void PrepareRequest(HttpRequestMessage request);

        void ProcessResponse(HttpResponseMessage response, HttpRequestMessage request);

        void PurgeCookies(Uri requestUri);

		void CopyCookiesFromNativeToContainer(Uri requestUri);

    }
}
