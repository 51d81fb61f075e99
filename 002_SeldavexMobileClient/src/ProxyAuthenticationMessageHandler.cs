/*
 * A delegating handler that sends each request normally. When ProxyAuthenticationDetector flags
 * the response as a proxy sign-in redirect, it runs ProxyAuthenticator for the request URI, copies
 * native cookies into the cookie manager's container, records the connection in AppState, and
 * resends the same request once. Resent URIs are kept in a static set for about three seconds.
 * Cancellation during sign-in is tracked as a dismissal and rethrown. Any other exception is
 * logged, and the response obtained so far is returned.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
    public class ProxyAuthenticationMessageHandler: DelegatingHandler
    {
        private readonly IHttpCookieManager cookieManager;
        /// <summary>
        /// Static, so it is shared by every handler instance; entries are added after a resend and
        /// removed by a delayed continuation.
        /// </summary>
        public static HashSet<Uri> ProxyAuthedUri = new HashSet<Uri>();

        public ProxyAuthenticationMessageHandler(IHttpCookieManager cookieManager, HttpMessageHandler innerHandler) : base(innerHandler)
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

            InnerHandler = innerHandler;
        }

        private static void CacheProxyAuthedRequest(Uri uri)
        {
            ProxyAuthedUri.Add(uri);
            // Removal runs as a continuation about 3000 ms later and is not awaited. If the same
            // URI is cached again within that window, the earlier delay still removes it, so the
            // entry can disappear sooner than 3000 ms after the later add.
            Task.Delay(3000).ContinueWith(_ => ProxyAuthedUri.Remove(uri));
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // All good, business as usual...
            cancellationToken.ThrowIfCancellationRequested();
            var response = await base.SendAsync(request, cancellationToken)
                                     .ConfigureAwait(continueOnCapturedContext: false);

            // Check for Proxy Auth-required
            if (response != null && ProxyAuthenticationDetector.IsProxyAuthResponse(response, cancellationToken))
            {
                try
                {
                    // Authenticate's bool result is not checked: any return, true or false, leads
                    // to the resend, and only an exception stops it.
                    await ProxyAuthenticator.Authenticate(request.RequestUri, cancellationToken)
                                            .ConfigureAwait(continueOnCapturedContext: false);

                    Analytics.Instance.Track(Marker.LandingLoginPage, AnalyticsAttrKey.Mode.ToString(), "ProxyAuthSucceeded");
                    Log.Info(this, $"Found {cookieManager.CookieContainer.Count} cookies");

                    // Copy cookies from Native HTTP clients to .Net HttpClient

                    cookieManager.CopyCookiesFromNativeToContainer(request.RequestUri);

                    // Records the authenticated URI with true in AppState.ProxyAuthConnection
                    // before the resend.
                    AppState.ProxyAuthConnection = Tuple.Create(request.RequestUri, true);
                    // Read the content (if's there) so we don't have an issue re-sending same request message
                    if (request.Content != null)
                    {
                        await request.Content?.ReadAsStringAsync();
                    }

                    // Re-send the original request now that we've successfully auth'd through the Proxy
                    response = await base.SendAsync(request, cancellationToken)
                                        .ConfigureAwait(continueOnCapturedContext: false);

                    // Reached only when the resend did not throw.
                    CacheProxyAuthedRequest(request.RequestUri);
                }
                catch (TaskCanceledException)
                {
                    // TaskCanceledException derives from OperationCanceledException, so it must be
                    // caught first; here it is rethrown unchanged instead of wrapped.
                    TrackProxyAuthDismiss(response);
                    throw;
                }
                catch (OperationCanceledException)
                {
                    Log.Debug(this, "Cancellation received during proxy authentication.");
                    TrackProxyAuthDismiss(response);
                    // A user cancel or a token cancel becomes a ClientException with
                    // AuthenticationCanceled, so callers see one error code for both.
                    throw new ClientException("Reverse Proxy authentication canceled", ClientErrorCode.AuthenticationCanceled);
                }
                catch (Exception ex)
                {
                    // Other failures are logged and swallowed, and the method returns the response
                    // held at that point.
                    Log.Debug(this, "exception: {0}", ex);
                }
            }

            return response;
        }

        private void TrackProxyAuthDismiss(HttpResponseMessage responseTrigger)
        {
            IEnumerable<string> values;
            var hasXSeldavexHeader = responseTrigger.Headers.TryGetValues(ProxyAuthenticationDetector.XSeldavexHeaderName, out values);
            // "none" is used when the triggering response has no Server header.
            var serverHeader = responseTrigger.Headers.Server == null ? "none" : responseTrigger.Headers.Server.ToString();
            var errMsg = $@"Response: uri:{responseTrigger.RequestMessage.RequestUri}, code:{responseTrigger.StatusCode} hasXSeldavexHeader={hasXSeldavexHeader}, ServerHeader={serverHeader}";
            // Sends the dismissal with the request URI, status code, X-Seldavex presence and
            // Server header folded into one error message.
            Analytics.Instance.Track(Marker.LandingLoginPage, new Dictionary<string, string>
            {
                [AnalyticsAttrKey.Mode.ToString()] = "ProxyAuthDismissed",
                [AnalyticsAttrKey.ErrorMsg.ToString()] = errMsg,
            });
        }
    }
}
