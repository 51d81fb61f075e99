/*
 * Sends cookies from a shared CookieContainer as an explicit Cookie request header for the length
 * of one send. The header value is looked up for the request URI and added before the inner
 * handler runs. It is removed in a finally block, so the request message does not keep it after
 * the send returns or throws.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client.Http
{
    public class CookieRequestHeaderHandler : DelegatingHandler
    {
        public CookieRequestHeaderHandler(CookieContainer cookieContainer, HttpMessageHandler innerHandler) : base(innerHandler)
        {
            if (cookieContainer == null) throw new ArgumentNullException(nameof(cookieContainer));

            this.cookieContainer = cookieContainer;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));

            var cookieValue = cookieContainer.GetCookieHeader(request.RequestUri);
            // GetCookieHeader returns an empty string when no cookie matches the URI, and then no
            // header is added.
            if (cookieValue.Length > 0)
                request.Headers.Add(CookieHeader, cookieValue);

            try
            {
                return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                // Removal uses the same length check, so a Cookie header is only removed when this
                // handler added one.
                if (cookieValue.Length > 0)
                    request.Headers.Remove(CookieHeader);
            }
        }

        private readonly CookieContainer cookieContainer;
        private static readonly string CookieHeader = "Cookie";
    }
}
