/*
 * Pairs an HTTP request with the reader that turns its response into a result. Both parts are
 * required. A delegate can stand in for a reader; it is then wrapped in an
 * AnonymousHttpResponseReader.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
    public sealed class RequestMessageResponseReaderPair
    {
        public HttpRequestMessage RequestMessage { get; }

        public IHttpResponseReader ResponseReader { get; }

        public RequestMessageResponseReaderPair(HttpRequestMessage requestMessage, Func<HttpResponseMessage, Task<object>> processResponse) :
            this(requestMessage, new AnonymousHttpResponseReader(processResponse)) {}

        public RequestMessageResponseReaderPair(HttpRequestMessage requestMessage, IHttpResponseReader responseReader)
        {
            if (requestMessage == null)
            {
                throw new ArgumentNullException(nameof(requestMessage));
            }

            // The request is assigned before the reader check, but a null reader still throws, so
            // no half-built pair reaches a caller.
            RequestMessage = requestMessage;

            if (responseReader == null)
            {
                throw new ArgumentNullException(nameof(responseReader));
            }

            ResponseReader = responseReader;
        }
    }
}
