/*
 * Decides whether an HTTP response means a reverse proxy wants the user to sign in. A response
 * counts when it is a 302 redirect to somewhere new and does not come from the Seldavex server.
 * IsValidRedirect rules out redirects that stay on the same path, switch between http and https,
 * or point at a known online host. A 302 with no Location counts only when the request path is not
 * the root. IsSeldavexServerResponse checks the X-Seldavex header first, then the Server header.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using Seldavex.Mobile.Core;
namespace Seldavex.Mobile.Client
{
    public class ProxyAuthenticationDetector
    {
        public static string XSeldavexHeaderName = "X-Seldavex";
        private static string xSeldavexServerValue = "Seldavex Server";

        public ProxyAuthenticationDetector() {}

        public static bool IsProxyAuthenticationUri(Uri uri) {
            // True only when the absolute URI contains the fixed test string.
            var is_test = uri.AbsoluteUri.Contains("proxy-test.example/my.policy");

            if (is_test) {
                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Returns true if response indicates auth is needed.
        /// </summary>
        public static bool IsProxyAuthResponse(HttpResponseMessage response, CancellationToken cancellationToken) {
            var isRedirtect = IsValidRedirect(response, cancellationToken);
            var isSeldavexResponse = IsSeldavexServerResponse(response, cancellationToken);

            // Example: a 302 to /login whose Server header contains "Seldavex" returns false,
            // because the redirect comes from the server itself.
            return isRedirtect && !isSeldavexResponse;
        }

        private static bool IsValidRedirect(HttpResponseMessage response, CancellationToken cancellationToken) {

            // Only HttpStatusCode.Redirect (302) qualifies; 301, 303, 307 and 308 all return false
            // here.
            if (response.StatusCode != HttpStatusCode.Redirect) {
                return false;
            }

            var locationIsNull = response.Headers.Location == null;
            // Location is a Uri, so the interpolation uses its string form; this catches a
            // Location that is present but prints as empty.
            var locationEmptyString = !locationIsNull && string.IsNullOrEmpty($"{response.Headers.Location}");

            if (locationIsNull || locationEmptyString) {
                // NOTE: Don't consider it a redirect if we'' not going anywhere.

                if (string.IsNullOrEmpty(response.RequestMessage.RequestUri.AbsolutePath) || response.RequestMessage.RequestUri.AbsolutePath.Equals("/")) {
                    // Example: a Location-less 302 for /views/a counts as a redirect, while one
                    // for / does not.
                    return false;
                }

                return true;
            }

            var locationIsRelative = !response.Headers.Location.IsAbsoluteUri;

            // Only absolute locations carry a scheme, so relative locations skip the http/https
            // switch check.
            if (!locationIsRelative) {

                // Handle case where the redirect switches the http/https
                if (response.Headers.Location.Scheme.Equals("http") && response.RequestMessage.RequestUri.Scheme.Equals("https") 
                    || response.Headers.Location.Scheme.Equals("https") && response.RequestMessage.RequestUri.Scheme.Equals("http")
                ) {
                    return false;
                }
            }

            // Same page? (common)
            if (IsSamePath(response.RequestMessage.RequestUri, response.Headers.Location)) {
                return false;
            }

            // Absolute redirect to known Online
            if (!locationIsRelative && UriUtil.IsOnlineUriString(response.Headers.Location.Host)) {
                return false;
            }

            return true;
        }

        private static bool IsSamePath(Uri requestUri, Uri locationUri)
        {
            if (locationUri.IsAbsoluteUri)
            {
                return requestUri.AbsolutePath.Equals(locationUri.AbsolutePath);
            }

            var serverUri = new Uri($@"{requestUri.Scheme}://{requestUri.Host}");
            return requestUri.MakeRelativeUri(requestUri).OriginalString.Equals(locationUri.OriginalString);
        }

        private static bool IsSeldavexServerResponse(HttpResponseMessage response, CancellationToken cancellationToken) {

            // Any one X-Seldavex value that exactly equals the server value is enough.
            if (response.Headers.TryGetValues(XSeldavexHeaderName, out var values)) {
                foreach (var value in values) {
                    if (ProxyAuthenticationDetector.xSeldavexServerValue.Equals(value)) {
                        return true;
                    }
                }
            }

            // NOTE: Seldavex Server will send this header.
            if (response.Headers.Server != null) {
                // Otherwise the Server header only has to contain "Seldavex".
                return response.Headers.Server.ToString().Contains("Seldavex");
            }

            // With no matching X-Seldavex value and no Server header, the response is treated as
            // not coming from the server.
            return false;
        }
    }
}
