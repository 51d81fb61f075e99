namespace Seldavex.Mobile.Client.Http {
    using System;

    /// <summary>
    /// Creates HTTP client sessions whose requests go through handlers from the given factory.
    /// </summary>
    public sealed class HttpClientSessionFactory : IHttpClientSessionFactory {
        private readonly IHttpMessageHandlerFactory messageHandlerFactory;

        public HttpClientSessionFactory(IHttpMessageHandlerFactory messageHandlerFactory) {
            if (messageHandlerFactory == null) {
                throw new ArgumentNullException(nameof(messageHandlerFactory));
            }

            this.messageHandlerFactory = messageHandlerFactory;
        }

        public IHttpClientSession CreateClientSession() {
            return new HttpClientSession(this.messageHandlerFactory);
        }
    }
}
