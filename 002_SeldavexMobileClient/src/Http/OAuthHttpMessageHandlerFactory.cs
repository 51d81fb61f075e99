/*
 * Wraps each handler from an inner factory in an OAuthTokenHandler, so requests sent through it
 * carry the stored OAuth token for their server. The token lookup is fixed at construction to one
 * token storage and one client identifier. The same cookie manager is handed to every handler
 * created.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using JetBrains.Annotations;

namespace Seldavex.Mobile.Client.Http
{
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public sealed class OAuthHttpMessageHandlerFactory : IHttpMessageHandlerFactory
    {
        public OAuthHttpMessageHandlerFactory([NotNull] IHttpMessageHandlerFactory innerFactory, [NotNull] IOAuthTokenStorage tokenStorage, [NotNull] string clientIdentifier, [NotNull] IHttpCookieManager cookieManager)
        {
            if (innerFactory == null)
                throw new ArgumentNullException(nameof(innerFactory));
            if (tokenStorage == null)
                throw new ArgumentNullException(nameof(tokenStorage));
            if (clientIdentifier == null)
                throw new ArgumentNullException(nameof(clientIdentifier));
            if (cookieManager == null)
                throw new ArgumentNullException(nameof(cookieManager));

            this.innerFactory = innerFactory;
            this.cookieManager = cookieManager;
            // The lambda captures tokenStorage and clientIdentifier, so the handlers need neither.
            // The request URI is cast to ServerUri for the lookup.
            getToken = (uri, cancellationToken) => tokenStorage.GetToken((ServerUri)uri, clientIdentifier, cancellationToken);
        }

        public HttpMessageHandler CreateHandler(Action<HttpMessageHandler> initializeClientHandler)
        {
            // initializeClientHandler goes to the inner factory, so it sets up the innermost
            // handler and not the OAuth wrapper.
            return new OAuthTokenHandler(innerFactory.CreateHandler(initializeClientHandler), cookieManager, getToken);
        }

        private readonly IHttpMessageHandlerFactory innerFactory;
        private readonly IHttpCookieManager cookieManager;
        private readonly Func<Uri, CancellationToken, Task<OAuthTokenInfo>> getToken;
    }
}
