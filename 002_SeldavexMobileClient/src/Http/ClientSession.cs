/*
 * Sends a logical request that may take several HTTP round trips, and holds it at a shared gate
 * while the session is suspended. The formatter turns the request into a pair of HTTP message and
 * response reader. Each reader's result is either the final value or a further pair, which the
 * loop sends in turn. SuspendSession and ResumeSession close and open the same AsyncGate that
 * SendRequest awaits at each checkpoint.
 */
namespace Seldavex.Mobile.Client.Http {
    using System;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    using Seldavex.Mobile.Core;

    public sealed class ClientSession : IClientSession, IDisposable {
        private readonly IHttpClientSession httpSession;
        private readonly IRequestMessageVisitor<RequestMessageResponseReaderPair> requestFormatter;
        /// <summary>
        /// SendRequest awaits this gate's Task at several points: before the first send, after each
        /// response arrives, before it follows a further pair, and in its finally block.
        /// </summary>
        private readonly AsyncGate requestGate = new AsyncGate();

        public ClientSession(IHttpClientSession httpSession, IRequestMessageVisitor<RequestMessageResponseReaderPair> requestFormatter) {
            if (httpSession == null) {
                throw new ArgumentNullException("httpSession");
            }
            if (requestFormatter == null) {
                throw new ArgumentNullException("requestFormatter");
            }

            this.httpSession = httpSession;
            this.requestFormatter = requestFormatter;
        }

        public void SuspendSession() {
            requestGate.Close();
        }

        public void ResumeSession() {
            requestGate.Open();
        }

        public void Dispose() {
            requestGate.Dispose();
        }

        /// <summary>
        /// Loops until a reader returns something other than a pair, then casts that object to
        /// TResult, so a result of the wrong type throws InvalidCastException. If the formatter
        /// returns null, the loop never runs and the ClientException below is thrown.
        /// </summary>
        public async Task<TResult> SendRequest<TResult>(IRequestMessage request, CancellationToken cancellationToken) {
            if (request == null) {
                throw new ArgumentNullException("request");
            }
            cancellationToken.ThrowIfCancellationRequested();
            await requestGate.Task.ConfigureAwait(false);
            var pair = request.Accept(requestFormatter);
            try {
                while (pair != null) {
                    // Each HTTP request and response is disposed at the end of its own pass,
                    // before the next pair is sent.
                    using (var httpRequest = pair.RequestMessage) {
                        using (var httpResponse = await httpSession.SendRequest(httpRequest, cancellationToken)) {
                            cancellationToken.ThrowIfCancellationRequested();
                            await requestGate.Task.ConfigureAwait(false);
                            object responseObject = await pair.ResponseReader.ProcessResponse(httpResponse);
                            if (responseObject is RequestMessageResponseReaderPair) {
                                cancellationToken.ThrowIfCancellationRequested();
                                await requestGate.Task.ConfigureAwait(false);
                                pair = ((RequestMessageResponseReaderPair)responseObject);
                            } else {
                                pair = null;
                                return (TResult)responseObject;
                            }
                        }
                    }
                }

                throw new ClientException("Failed to send request", ClientErrorCode.Unspecified);
            }
            finally {
                await requestGate.Task.ConfigureAwait(false);
            }
        }
    }
}
