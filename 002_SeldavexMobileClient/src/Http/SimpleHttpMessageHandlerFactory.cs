/*
 * Creates plain SimpleHttpMessageHandler instances that all share the factory's one
 * CookieContainer, so cookies set through one handler are seen by the others.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;

namespace Seldavex.Mobile.Client.Http
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "CookieContainer does not need to be disposed")]
    public sealed class SimpleHttpMessageHandlerFactory : IHttpMessageHandlerFactory
    {
        public SimpleHttpMessageHandlerFactory()
        {
            CookieContainer = new CookieContainer();
        }

        public CookieContainer CookieContainer { get; }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public HttpMessageHandler CreateHandler(Action<HttpMessageHandler> initializeClientHandler)
        {
            var clientHandler = new SimpleHttpMessageHandler();
            clientHandler.CookieContainer = CookieContainer;
            // The optional callback runs after the container is assigned, so it can read or
            // replace the container before the handler is used.
            initializeClientHandler?.Invoke(clientHandler);
            return clientHandler;
        }
    }
}
