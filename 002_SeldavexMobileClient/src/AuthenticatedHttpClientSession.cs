using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client.Http;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Sends requests through an HTTP client session; when the server answers 401, an
    /// authenticated portal call is made first (which signs in again) and the request is sent once
    /// more.
    /// </summary>
    public sealed class AuthenticatedHttpClientSession : IHttpClientSession
    {
        private readonly IHttpClientSession httpClientSession;
        private readonly Func<CancellationToken, Task> reauthenticate;

        public AuthenticatedHttpClientSession(IHttpClientSession httpClientSession, Func<CancellationToken, Task> reauthenticate)
        {
            if (httpClientSession == null)
                throw new ArgumentNullException(nameof(httpClientSession));
            if (reauthenticate == null)
                throw new ArgumentNullException(nameof(reauthenticate));

            this.httpClientSession = httpClientSession;
            this.reauthenticate = reauthenticate;
        }

        public async Task<HttpResponseMessage> SendRequest(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // A request can be sent only once, so a copy (the requests here have no body) is kept for the retry.
            var retryRequest = new HttpRequestMessage(request.Method, request.RequestUri);
            foreach (var header in request.Headers)
            {
                retryRequest.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            var response = await this.httpClientSession.SendRequest(request, cancellationToken).ConfigureAwait(false);
            if (response.StatusCode != HttpStatusCode.Unauthorized)
            {
                retryRequest.Dispose();
                return response;
            }

            response.Dispose();
            await this.reauthenticate(cancellationToken).ConfigureAwait(false);
            return await this.httpClientSession.SendRequest(retryRequest, cancellationToken).ConfigureAwait(false);
        }
    }
}
