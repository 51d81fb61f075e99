/*
 * Adds OAuth credentials to each outgoing request: a Bearer Authorization header and, through the
 * cookie manager, access-token and XSRF cookies. The token is fetched for every request from the
 * injected lookup, and when it is null the request is sent with no changes. After the send, the
 * Authorization header is cleared so it does not stay on the request message.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

using JetBrains.Annotations;

namespace Seldavex.Mobile.Client.Http
{
    public sealed class OAuthTokenHandler : DelegatingHandler
    {
        private const string SeldavexAccessTokenCookieName = "seldavex_access_token";
        private const string XsrfCookieName = "XSRF-TOKEN";
        private readonly IHttpCookieManager cookieManager;
        private readonly Func<Uri, CancellationToken, Task<OAuthTokenInfo>> getToken;

        public OAuthTokenHandler([NotNull] HttpMessageHandler innerHandler, [NotNull] IHttpCookieManager cookieManager, [NotNull] Func<Uri, CancellationToken, Task<OAuthTokenInfo>> getToken)
            : base(innerHandler)
        {
            if (cookieManager == null)
                throw new ArgumentNullException(nameof(cookieManager));
            if (getToken == null)
                throw new ArgumentNullException(nameof(getToken));

            this.cookieManager = cookieManager;
            this.getToken = getToken;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var tokenInfo = await getToken(request.RequestUri, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            if (tokenInfo != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", tokenInfo.AccessToken);
                EnsureCookies(request.RequestUri, tokenInfo);
            }

            try
            {
                return await base.SendAsync(request, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            }
            finally
            {
                // The header is cleared only when this handler set it, so a caller's own
                // Authorization header survives when there is no token.
                if (tokenInfo != null)
                    request.Headers.Authorization = null;
            }
        }

        private void EnsureCookies(Uri requestUri, OAuthTokenInfo tokenInfo)
        {
            var cookie = cookieManager.CookieContainer.GetCookies(requestUri)[SeldavexAccessTokenCookieName];
            // The comparison is ordinal, so any change of access token, such as after a refresh,
            // rewrites both cookies; when the value matches, the XSRF cookie is not rewritten.
            if (cookie == null || !string.Equals(cookie.Value, tokenInfo.AccessToken, StringComparison.Ordinal))
            {
                // AddCookie writes to native storage and to the container for the scheme, host and
                // port of requestUri.
                cookieManager.AddCookie(requestUri, SeldavexAccessTokenCookieName, tokenInfo.AccessToken);
                cookieManager.AddCookie(requestUri, XsrfCookieName, tokenInfo.XsrfToken);
            }
        }
    }
}
