/*
 * Creates POST requests for the server's web API. The method URI is the base URI plus a fixed API
 * prefix and the method name, the body is the JSON text in UTF-8, and the Accept header asks for
 * JSON.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public static class VizPortalRequestFormatterHelper
    {
        public static void SetAcceptHeader(HttpRequestMessage request, string acceptType)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            if (acceptType == null)
                throw new ArgumentNullException(nameof(acceptType));

            // Adds to the Accept list rather than replacing it, so calling this twice with
            // different types sends both.
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(acceptType));
        }

        private const string BaseApiUrl = "/vizportal/api/web/v1/";

        public static HttpRequestMessage CreateRequestMessage(Uri baseUri, string methodName, string jsonContent)
        {
            if (baseUri == null)
                throw new ArgumentNullException(nameof(baseUri));
            if (methodName == null)
                throw new ArgumentNullException(nameof(methodName));
            if (jsonContent == null)
                throw new ArgumentNullException(nameof(jsonContent));

            // This overload only builds the method URI and then delegates, so both overloads
            // produce the same request shape.
            var uri = GetMethodUri(baseUri, methodName).Uri;
            return CreateRequestMessage(uri, jsonContent);
        }

        public static HttpRequestMessage CreateRequestMessage(Uri methodUri, string jsonContent)
        {
            if (methodUri == null)
                throw new ArgumentNullException(nameof(methodUri));
            if (jsonContent == null)
                throw new ArgumentNullException(nameof(jsonContent));

            // Every request uses POST; the method name travels in the path and everything else in
            // the JSON body.
            var request = new HttpRequestMessage(HttpMethod.Post, methodUri);
            SetAcceptApplicationJson(request);
            // StringContent is given application/json as its content type here.
            var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");
            request.Content = content;

            return request;
        }

        private static void SetAcceptApplicationJson(HttpRequestMessage request)
        {
            SetAcceptHeader(request, "application/json");
        }

        private static UriBuilder GetMethodUri(Uri baseUri, string methodName)
        {
            // The API prefix is appended before the method name, so the method name follows
            // /vizportal/api/web/v1/ in the path.
            var uriBuilder = new UriBuilder(baseUri);
            uriBuilder.AppendToPath(BaseApiUrl);
            uriBuilder.AppendToPath(methodName);
            return uriBuilder;
        }
    }
}
