/*
 * OAuth client for the server's token and revoke endpoints. It gets tokens either by exchanging an
 * existing web session or by redeeming a refresh token, and it revokes access or refresh tokens.
 * Each call builds a form-encoded POST that asks for JSON, sends it through the shared HTTP
 * session and disposes both the request and the response. Token replies are sorted by status code:
 * 200 yields an OAuthTokenInfo, and the error statuses handled here end in an
 * OAuthFailureException with a specific code. ClientExceptions raised while reading the JSON body,
 * other than those wrapping a VizPortalException, are reported to analytics and then rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using JetBrains.Annotations;

using Seldavex.Mobile.Client.Http.VizPortal;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client.Http
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public sealed class OAuthHttpClient : IOAuthClient
    {
        public OAuthHttpClient([NotNull] IHttpClientSession httpSession)
        {
            if (httpSession == null)
                throw new ArgumentNullException(nameof(httpSession));

            this.httpSession = httpSession;
        }

        public async Task<OAuthTokenInfo> GetTokenFromSession([NotNull] ServerUri serverUri, [NotNull] string clientIdentifier, [NotNull] string sessionIdentifier, [NotNull] string deviceIdentifier, [NotNull] string deviceName, CancellationToken cancellationToken)
        {
            var formFields = GetSessionGrantFormFields(clientIdentifier, sessionIdentifier, deviceIdentifier, deviceName);
            using (var requestMessage = CreateRequest(serverUri, TokenEndpointPath, formFields))
            {
                // The session id goes both in the form body and in a workgroup_session_id cookie.
                // The cookie is set directly on this request header, not through a cookie
                // container.
                requestMessage.Headers.Add("Cookie", $"workgroup_session_id={sessionIdentifier}");
                using (var responseMessage = await httpSession.SendRequest(requestMessage, cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
                {
                    return await ReadTokenResponse(responseMessage, clientIdentifier).ConfigureAwait(continueOnCapturedContext: false);
                }
            }
        }

        public async Task<OAuthTokenInfo> GetTokenFromRefreshToken([NotNull] ServerUri serverUri, [NotNull] string clientIdentifier, [NotNull] string refreshToken, [NotNull] string siteNamespace, CancellationToken cancellationToken)
        {
            var formFields = GetRefreshTokenGrantFormFields(clientIdentifier, refreshToken, siteNamespace);
            using (var requestMessage = CreateRequest(serverUri, TokenEndpointPath, formFields))
            using (var responseMessage = await httpSession.SendRequest(requestMessage, cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
            {
                return await ReadTokenResponse(responseMessage, clientIdentifier).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        public async Task RevokeAccessToken([NotNull] ServerUri serverUri, [NotNull] string accessToken, CancellationToken cancellationToken)
        {
            var formFields = GetRevokeFormFields(accessToken, "access_token");
            // No status check is made on revoke, so only an exception from SendRequest tells the
            // caller the call failed; the response is disposed without being read.
            using (var requestMessage = CreateRequest(serverUri, RevokeEndpointPath, formFields))
            using (var responseMessage = await httpSession.SendRequest(requestMessage, cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
            {
            }
        }

        public async Task RevokeRefreshToken([NotNull] ServerUri serverUri, [NotNull] string refreshToken, CancellationToken cancellationToken)
        {
            var formFields = GetRevokeFormFields(refreshToken, "refresh_token");
            using (var requestMessage = CreateRequest(serverUri, RevokeEndpointPath, formFields))
            using (var responseMessage = await httpSession.SendRequest(requestMessage, cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
            {
            }
        }

        private static IEnumerable<KeyValuePair<string, string>> GetSessionGrantFormFields(string clientIdentifier, string sessionIdentifier, string deviceIdentifier, string deviceName)
        {
            // Pairs are encoded in yield order as key=value joined by &, for example
            // grant_type=session&client_id=...&session_id=...&device_id=...&device_name=....
            yield return new KeyValuePair<string, string>("grant_type", "session");
            yield return new KeyValuePair<string, string>("client_id", clientIdentifier);
            yield return new KeyValuePair<string, string>("session_id", sessionIdentifier);
            yield return new KeyValuePair<string, string>("device_id", deviceIdentifier);
            yield return new KeyValuePair<string, string>("device_name", deviceName);
        }

        private static IEnumerable<KeyValuePair<string, string>> GetRefreshTokenGrantFormFields(string clientIdentifier, string refreshToken, string siteNamespace)
        {
            // The refresh grant also names the site namespace, so the new token is issued for that
            // site.
            yield return new KeyValuePair<string, string>("grant_type", "refresh_token");
            yield return new KeyValuePair<string, string>("client_id", clientIdentifier);
            yield return new KeyValuePair<string, string>("refresh_token", refreshToken);
            yield return new KeyValuePair<string, string>("site_namespace", siteNamespace);
        }

        private static IEnumerable<KeyValuePair<string, string>> GetRevokeFormFields(string token, string tokenHint)
        {
            // tokenHint is "access_token" or "refresh_token", passed in by the two revoke methods.
            yield return new KeyValuePair<string, string>("token", token);
            yield return new KeyValuePair<string, string>("token_hint", tokenHint);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        private static HttpRequestMessage CreateRequest(ServerUri serverUri, string path, IEnumerable<KeyValuePair<string, string>> formFields)
        {
            // POST with an Accept: application/json header and an
            // application/x-www-form-urlencoded body.
            var requestUri = GetRequestUri(serverUri, path);
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, requestUri);
            SetAcceptApplicationJson(requestMessage);
            requestMessage.Content = new FormUrlEncodedContent(formFields);
            return requestMessage;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        private static void SetAcceptApplicationJson(HttpRequestMessage request)
        {
            request.Headers.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        private static Uri GetRequestUri(ServerUri serverUri, string path)
        {
            return new UriBuilder(serverUri) { Path = path }.Uri;
        }

        private static async Task<T> CheckedReadJsonResponse<T>(HttpResponseMessage responseMessage)
        {
            try
            {
                return await VizPortalResponseReader.ReadJsonResponse<T>(responseMessage);
            }
            catch (ClientException clientException) when (!(clientException.InnerException is VizPortalException))
            {
                // Only ClientExceptions that do not wrap a VizPortalException are reported; the
                // bare throw then rethrows the same exception with its stack trace.
                await ReportResponseToAnalytics(clientException, responseMessage).ConfigureAwait(continueOnCapturedContext: false);
                throw;
            }
        }

        private static async Task ReportResponseToAnalytics(Exception exception, HttpResponseMessage responseMessage)
        {
            // The body is read as text once and used by both analytics calls below.
            var content = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);

            // The GetType comparison matches JsonReaderException exactly, not its subclasses, and
            // such a parse failure is also tracked as a SerializationFailure with the parser
            // message and the raw body.
            if (exception != null && exception.InnerException != null && exception.InnerException.GetType() == typeof(Newtonsoft.Json.JsonReaderException))
            {
                Analytics.Instance.Track(Marker.SerializationFailure, new Dictionary<string, string>
                {
                    { AnalyticsExAttrKey.Where.ToString(), nameof(OAuthHttpClient) },
                    { AnalyticsExAttrKey.FailureReason.ToString(), exception.InnerException.Message },
                    { AnalyticsExAttrKey.Data1.ToString(), content }
                });
            }

            // OAuth exceptions are expected during login.
            var oauthException = exception as OAuthFailureException;
            if (oauthException != null && (oauthException.IsOAuthDisabled || oauthException.IsInvalidTokenError || oauthException.OAuthErrorCode == OAuthErrorCode.InvalidServerResponse))
                return;

            // FailureReason is the status enum name, for example "BadRequest", and Data1 is the
            // raw body text.
            var data = new Dictionary<AnalyticsExAttrKey, string>
            {
                { AnalyticsExAttrKey.Where, nameof(OAuthHttpClient) },
                { AnalyticsExAttrKey.FailureReason, responseMessage.StatusCode.ToString() },
                { AnalyticsExAttrKey.Data1, content }
            };

            // For OAuth failures the error code name is added to the report.
            if (oauthException != null)
                data.Add(AnalyticsExAttrKey.Error, oauthException.OAuthErrorCode.ToString());

            Analytics.Instance.Report(exception, Analytics.SeverityLevel.Error, data);
        }

        private static async Task<OAuthTokenInfo> ReadTokenResponse(HttpResponseMessage responseMessage, string clientIdentifier)
        {
            // Of the statuses listed here, 404, 403, 307, 502 and 504 each have their own branch
            // below, while BadRequest and Unauthorized fall to the last branch, which reads a JSON
            // error body.
            VizPortalResponseReader.EnsureSuccessResponse(responseMessage, HttpStatusCode.NotFound, HttpStatusCode.BadRequest, HttpStatusCode.Forbidden, HttpStatusCode.RedirectKeepVerb, HttpStatusCode.BadGateway, HttpStatusCode.GatewayTimeout, HttpStatusCode.Unauthorized);
            if (responseMessage.StatusCode == HttpStatusCode.OK)
            {
                var response = await CheckedReadJsonResponse<OAuthTokenResponse>(responseMessage);
                // The expiry becomes absolute from the current UTC time: an expires_in of 3600
                // read now gives an expiry one hour from now.
                return new OAuthTokenInfo(clientIdentifier, response.AccessToken, DateTimeOffset.UtcNow + response.AccessTokenExpirationInterval, response.RefreshToken, response.XsrfToken);
            }
            else if (responseMessage.StatusCode == HttpStatusCode.NotFound)
            {
                // A 404 from the token endpoint is mapped to the Disabled code.
                throw new OAuthFailureException(OAuthErrorCode.Disabled);
            }
            else if (IsInvalidServerResponse(responseMessage.StatusCode))
            {
                throw new OAuthFailureException(OAuthErrorCode.InvalidServerResponse);
            }
            else
            {
                // This branch always throws; the error name from the body is mapped through
                // OAuthErrorResponse, and an absent name gives Unspecified.
                var errorResponse = await CheckedReadJsonResponse<OAuthErrorResponse>(responseMessage);
                throw new OAuthFailureException(errorResponse.ErrorCode);
            }
        }

        private static bool IsInvalidServerResponse(HttpStatusCode errorCode)
        {
            switch (errorCode)
            {
                // Statuses 307, 403, 502 and 504 become InvalidServerResponse without the body
                // being parsed.
                case HttpStatusCode.RedirectKeepVerb:
                case HttpStatusCode.BadGateway:
                case HttpStatusCode.GatewayTimeout:
                case HttpStatusCode.Forbidden:
                    return true;
                default:
                    return false;
            }
        }

        private const string TokenEndpointPath = "/oauth2/v1/token";
        private const string RevokeEndpointPath = "/oauth2/v1/revoke";
        private readonly IHttpClientSession httpSession;
    }
}
