/*
 * Sits in an HttpClient handler chain. For each request it lets the cookie manager prepare the
 * request, copies the XSRF-TOKEN cookie for the request URI into an X-XSRF-TOKEN header, and
 * forwards the request to the inner handler. The cookie manager then processes the response in a
 * finally block. That call happens even when sending throws, and in that case the manager receives
 * a null response.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client.Http
{
    public class CookieHandlingMessageHandler : DelegatingHandler
    {
        private const string XsrfCookieName = "XSRF-TOKEN";  // apiCookie -> feed methods & xsrf -> mutation methods
        private const string XsrfHeaderName = "X-XSRF-TOKEN";

        private readonly IHttpCookieManager cookieManager;

        public CookieHandlingMessageHandler(IHttpCookieManager cookieManager, HttpMessageHandler innerHandler)
        {
            if (cookieManager == null)
            {
                throw new ArgumentNullException(nameof(cookieManager));
            }

            if (innerHandler == null)
            {
                throw new ArgumentNullException(nameof(innerHandler));
            }

            this.cookieManager = cookieManager;

            // DelegatingHandler needs InnerHandler set before its first send and does not allow a
            // change after that, so it is set here in the constructor.
            InnerHandler = innerHandler;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // The XSRF lookup runs after PrepareRequest, so it sees the cookie container as it is
            // after preparation.
            cookieManager.PrepareRequest(request);
            AddAntiCrossSiteRequestForgeryHeader(request);

            HttpResponseMessage response = null;
            try
            {
                response =
                    await base.SendAsync(request, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            }
            finally
            {
                cookieManager.ProcessResponse(response, request);
            }

            return response;
        }

        private void AddAntiCrossSiteRequestForgeryHeader(HttpRequestMessage request)
        {
            // requestUri leads with a /#/site/siteId/...
            var xsrfCookie = cookieManager.CookieContainer.GetCookies(request.RequestUri)[XsrfCookieName];

            // With no XSRF cookie for this URI, the request goes out without the header.
            if (xsrfCookie != null)
            {
                // Removing first leaves a single header value; Add on an existing header name
                // would append a second value.
                request.Headers.Remove(XsrfHeaderName);
                request.Headers.Add(XsrfHeaderName, xsrfCookie.Value);
            }
        }
    }
}
