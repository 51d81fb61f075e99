/*
 * Sends HTTP requests through a new HttpClient on each call and maps transport failures to the
 * client's own exception types. Before sending, PreProcessRequest either records or applies a
 * custom host held in the customHost field, which carries across calls on the same instance. After
 * the response, PostProcessResponse handles 301 and 302. A redirect to the authentication path
 * becomes a 401, a redirect from https to http throws, and any other redirect is followed by
 * calling SendRequest again. That second call applies the host rewrite and the redirect handling
 * again. WebExceptionStatus values are mapped by casting them to a mirror enum.
 */
namespace Seldavex.Mobile.Client.Http {
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;

    using Seldavex.Mobile.Core;

    public sealed class HttpClientSession : IHttpClientSession {
        /// <summary>
        /// Matches a Location whose original string starts with /auth?destination=, with one
        /// optional /t/&lt;segment&gt; prefix before it. For example, /t/sales/auth?destination=x
        /// matches, while an absolute URL that starts with a scheme cannot match because of the ^
        /// anchor.
        /// </summary>
        private static readonly Regex AuthenticationRedirectPattern = new Regex(@"^(/t/[^/]+)?/auth\?destination=",
            RegexOptions.Singleline | RegexOptions.CultureInvariant);

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Global")]
        internal enum WebExceptionStatusInternal {
            Success = 0,
            NameResolutionFailure = 1,
            ConnectFailure = 2,
            ReceiveFailure = 3,
            SendFailure = 4,
            PipelineFailure = 5,
            RequestCanceled = 6,
            ProtocolError = 7,
            ConnectionClosed = 8,
            TrustFailure = 9,
            SecureChannelFailure = 10,
            ServerProtocolViolation = 11,
            KeepAliveFailure = 12,
            Pending = 13,
            Timeout = 14,
            ProxyNameResolutionFailure = 15,
            UnknownError = 16,
            MessageLengthLimitExceeded = 17,
            CacheEntryNotFound = 18,
            RequestProhibitedByCachePolicy = 19,
            RequestProhibitedByProxy = 20
        }

        private readonly IHttpMessageHandlerFactory messageHandlerFactory;
        /// <summary>
        /// Host taken from a request flagged ReadCustomHostFromRequest, or from a redirect flagged
        /// RedirectIsCustomHost. Once it is set, every later request on this instance that lacks
        /// the read flag has its host replaced with it.
        /// </summary>
        private string customHost;

        public HttpClientSession(IHttpMessageHandlerFactory messageHandlerFactory) {
            if (messageHandlerFactory == null) {
                throw new ArgumentNullException("messageHandlerFactory");
            }

            this.messageHandlerFactory = messageHandlerFactory;
        }

        private HttpRequestMessage PreProcessRequest(HttpRequestMessage request) {
            // Sometimes we are forced to use numeric IP for internal reasons and we can't trust what Seldavex gives us as the host
            var ctx = ClientSessionContext.FromRequestMessage(request, readOnly: false);
            // A null context rules out capturing the host, so only the rewrite branch can apply to
            // such a request.
            if (ctx != null && ctx.ReadCustomHostFromRequest) {
                customHost = request.RequestUri.Host;
            } else if (customHost != null) {
                var builder = new UriBuilder(request.RequestUri) {Host = customHost};
                request.RequestUri = builder.Uri;
            }

            return request;
        }

        /// <summary>
        /// Tests OriginalString, so a relative Location is checked as the server sent it, before it
        /// is resolved against the request URI.
        /// </summary>
        private static bool IsReauthenticationRedirect(Uri locationUri) {
            if (locationUri == null) {
                return false;
            } else {
                var url = locationUri.OriginalString;
                return AuthenticationRedirectPattern.IsMatch(url);
            }
        }

        /// <summary>
        /// Acts only on a 302 or 301 that has a Location header. Every other response, and a
        /// redirect with no Location, is returned unchanged.
        /// </summary>
        private async Task<HttpResponseMessage> PostProcessResponse(HttpRequestMessage request, HttpResponseMessage response, CancellationToken cancellationToken) {
            if (response.StatusCode == HttpStatusCode.Redirect || response.StatusCode == HttpStatusCode.MovedPermanently) {
                // Normal redirect
                if (response.Headers.Location != null) {
                    // This check has to run before Location is made absolute, because the pattern
                    // is anchored to a path-only string.
                    var isReauth = IsReauthenticationRedirect(response.Headers.Location);

                    response.Headers.Location = new Uri(request.RequestUri, response.Headers.Location.OriginalString);
                    var location = response.Headers.Location;
                    if (isReauth) {
                        // Handling redirect this way causes 302 redirect to deliver a 401 status and have its redirect headers stripped.
                        // This should cause the upper layers of our stack to reauthenticate against the server.
                        response.StatusCode = HttpStatusCode.Unauthorized;
                        // The response goes back as a 401 and is not followed.
                        return response;
                    } else {
                        // The comparison is exact and in lower case, which holds because Uri
                        // normalizes schemes to lower case. Both URLs are attached to the tracked
                        // event only in internal privacy mode; otherwise null is passed.
                        if (request.RequestUri.Scheme == "https" && location.Scheme != "https") {
                            Analytics.Instance.Track(Marker.RedirectFromHttpsToHttp,
                                Analytics.Instance.Privacy == Analytics.PrivacyMode.Internal
                                    ? new Dictionary<string, string> {
                                        {"Original location", string.Format("{0}", request.RequestUri)},
                                        {"Redirect location", string.Format("{0}", location)},
                                    }
                                    : null);
                            throw new ClientException(ClientErrorCode.RedirectFromHttpsToHttpError);
                        }

                        var ctx = ClientSessionContext.FromRequestMessage(request, readOnly: false);
                        if (ctx != null) {
                            // A 302 is handed back to the caller when the context turns
                            // AutoRedirect off, but a 301 is followed in every case.
                            if (response.StatusCode == HttpStatusCode.Redirect && !ctx.AutoRedirect) {
                                return response;
                            }

                            // Stores the redirect target's host, so PreProcessRequest rewrites
                            // later requests on this instance to that host.
                            if (ctx.RedirectIsCustomHost) {
                                customHost = response.Headers.Location.Host;
                            }
                        }

                        // Cancellation is checked here, after the checks that can return or throw,
                        // and before a new request is built.
                        cancellationToken.ThrowIfCancellationRequested();

                        Log.Debug(this, "Redirecting to {0}", location);
                        // The follow-up is always a GET with no body. The original's headers are
                        // not copied here; only the session context is copied into the new
                        // message's context, when one exists.
                        var redirectedRequest = new HttpRequestMessage(HttpMethod.Get, location);

                        if (ctx != null) {
                            var destCtx = ClientSessionContext.FromRequestMessage(redirectedRequest, readOnly: true);
                            ctx.CopyInto(destCtx);
                        }

                        try {
                            // Each hop goes through the full send path again, including the host
                            // rewrite, cookie reading and this redirect handling.
                            return await SendRequest(redirectedRequest, cancellationToken);
                        } catch (InvalidOperationException e) {
                            Log.Debug(this, "Failed sending redirected request: {0}", e);
                            if (Analytics.Instance.Privacy == Analytics.PrivacyMode.Internal) {
                                e.Data.Add("RedirectUrl", string.Format("[{0}]", redirectedRequest.RequestUri));
                            }
                            Analytics.Instance.Report(e, Analytics.SeverityLevel.Error);
                        }
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Creates a new handler and HttpClient on every call and disposes both before returning.
        /// The response itself goes to the caller, who owns it. After the response arrives, the
        /// workgroup session cookie is read when the context holds a WorkgroupSessionHolder, and
        /// then redirects are processed.
        /// </summary>
        public async Task<HttpResponseMessage> SendRequest(HttpRequestMessage request, CancellationToken cancellationToken) {
            Log.Trace(this, "SendRequest: sending request.RequestUri: " + request.RequestUri);

            request = PreProcessRequest(request);

            // Recorded before the handler is created, so the duration tracked on a timeout also
            // includes setup time.
            var startTime = DateTime.UtcNow;
            try {
                // The handler factory is given a callback that does nothing.
                using (var handler = messageHandlerFactory.CreateHandler(_ => { })) {
                    using (var client = new HttpClient(handler)) {
                        var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
                        ClientSessionContext.FromRequestMessage(request, readOnly: true).WorkgroupSessionHolder?.ReadSessionCookie(response);
                        Log.Trace(this, "SendRequest: received response.StatusCode: " + response.StatusCode
                                        + " for request.RequestUri: " + request.RequestUri);
                        response = await PostProcessResponse(request, response, cancellationToken);
                        return response;
                    }
                }
            } catch (WebException webException) {
                Log.Debug(this, "webException.Status = {0}, internalEnum: {1}, for request: {2}", webException.Status,
                        webException.Status.ToInternalEnum(), request.RequestUri);
                // Connect failures and timeouts map to ServerNotFound, name-resolution failures
                // map to ClientEndpointNotFoundException, and trust failures map to
                // ServerNotTrusted. Every other status ends as ServerUnexpectedError.
                switch (webException.Status.ToInternalEnum()) {
                    case WebExceptionStatusInternal.ConnectFailure:
                        throw new ClientConnectionFailedException("Cannot connect to server", webException,
                            ClientErrorCode.ServerNotFound);

                    case WebExceptionStatusInternal.ReceiveFailure:
                    case WebExceptionStatusInternal.ConnectionClosed:
                    case WebExceptionStatusInternal.SecureChannelFailure:
                    case WebExceptionStatusInternal.RequestProhibitedByProxy:
                        throw new ClientConnectionFailedException("Cannot connect to server", webException,
                            ClientErrorCode.ServerUnexpectedError);

                    // A send failure is treated as a trust problem only when a TLS exception is
                    // found somewhere in the inner exception chain.
                    case WebExceptionStatusInternal.SendFailure: {
                            // Extensive Googling seems to indicate this is could be a SSL cert issue, e.g. self-signed certs
                            if (IsCertificateException(webException)) {
                                throw new ClientConnectionFailedException("Server not trusted", webException,
                                    ClientErrorCode.ServerNotTrusted);
                            } else {
                                throw new ClientConnectionFailedException("Cannot connect to server", webException,
                                    ClientErrorCode.ServerUnexpectedError);
                            }
                        }
                    case WebExceptionStatusInternal.TrustFailure:
                        throw new ClientConnectionFailedException("Server not trusted", webException,
                            ClientErrorCode.ServerNotTrusted);

                    case WebExceptionStatusInternal.NameResolutionFailure:
                    case WebExceptionStatusInternal.ProxyNameResolutionFailure:
                        // Both direct and proxy name-resolution failures use this separate
                        // exception type, which is built without an error code.
                        throw new ClientEndpointNotFoundException("Server not found", webException);

                    case WebExceptionStatusInternal.Timeout:
                        // Uses the same ServerNotFound code as the TaskCanceledException timeout
                        // path below.
                        throw new ClientConnectionFailedException("Server request timed out.", webException,
                            ClientErrorCode.ServerNotFound);

                    default:
                        throw new ClientException("Server request failed.", webException, ClientErrorCode.ServerUnexpectedError);
                }
            } catch (TaskCanceledException e) {
                if (cancellationToken.IsCancellationRequested) {
                    throw; // Caller canceled operation; this is not a timeout
                } else {
                    // Note: we use this to detect HttpClient timeouts, NSUrlConnection may throw the WebException NSUrlError.TimedOut
                    Log.Debug(this, "Server request timed out to: {0}", request.RequestUri);
                    var duration = DateTime.UtcNow - startTime;
                    Analytics.Instance.Track(Marker.RequestTimeOut, request.RequestUri.PathAndQuery,
                        duration.TotalSeconds.ToString());
                    throw new ClientConnectionFailedException("Server request timed out.", e,
                        ClientErrorCode.ServerNotFound);
                }
            } catch (System.IO.IOException e) {
                // A common case is the connection to the server was closed.
                Log.Debug(this, "Server request failed to: {0}", request.RequestUri);
                // Wraps the I/O error as ServerUnexpectedError and keeps it as the inner
                // exception.
                throw new ClientException("Server request failed.", e, ClientErrorCode.ServerUnexpectedError);
            }
        }

        /// <summary>
        /// Walks the InnerException links, starting below the WebException itself, and returns true
        /// at the first exception whose full type name equals the named TLS exception. Matching by
        /// name means that type does not need to be referenced here.
        /// </summary>
        private bool IsCertificateException(WebException webException) {
            var e = webException.InnerException;
            while (e != null) {
                var fullName = e.GetType().FullName;
                if (fullName.Equals("Mono.Security.Protocol.Tls.TlsException")) {
                    return true;
                }
                e = e.InnerException;
            }
            return false;
        }
    }

    internal static class WebExceptionStatusExtensions {
        /// <summary>
        /// Values outside the listed members still cast as unnamed enum values, and the switch
        /// sends them to its default branch.
        /// </summary>
        internal static HttpClientSession.WebExceptionStatusInternal ToInternalEnum(this WebExceptionStatus value) {
            return (HttpClientSession.WebExceptionStatusInternal)value;
        }
    }
}
