/*
 * Turns HTTP responses from the workgroup server into results or client exceptions. Status
 * checking and deserialization are separate helpers. ReadLoginResponse combines them and accepts
 * 401 as well as 200, so a 401 body is still parsed as a login result.
 */
namespace Seldavex.Mobile.Client.Http {
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;

    using Seldavex.Mobile.Client.Http;
    using Seldavex.Mobile.Core;

    public static class WorkgroupServerResponseReader {
        /// <summary>
        /// A 200 always passes, and any other code passes only if it is listed in
        /// acceptedStatusCodes. Otherwise a 401 becomes AuthenticationFailureException and
        /// everything else a ClientException carrying the numeric status, e.g. 500 gives "status
        /// code 500".
        /// </summary>
        private static void EnsureSuccessResponse(HttpResponseMessage responseMessage, params HttpStatusCode[] acceptedStatusCodes) {
            HttpStatusCode statusCode = responseMessage.StatusCode;
            if (statusCode != HttpStatusCode.OK) {
                if (acceptedStatusCodes != null) {
                    for (int i = 0; i < acceptedStatusCodes.Length; i++) {
                        if (statusCode == acceptedStatusCodes[i]) {
                            return;
                        }
                    }
                }

                if (statusCode == HttpStatusCode.Unauthorized) {
                    throw new Seldavex.Mobile.Core.AuthenticationFailureException();
                }

                throw new ClientException(
                    string.Format(CultureInfo.InvariantCulture, "Server request failed (HTTP response status code {0}).", (int)responseMessage.StatusCode),
                    ClientErrorCode.ServerUnexpectedError);
            }
        }

        /// <summary>
        /// Wraps only InvalidObjectDataException from the deserializer, turning it into a
        /// ClientException with ServerUnexpectedError. Other exceptions pass through unchanged.
        /// </summary>
        private static TResult CheckedDeserialize<TResult>(Func<Stream, TResult> deserializer, Stream responseStream) { 
            try {
                return deserializer(responseStream);
            } catch (InvalidObjectDataException internalParseEx) {
                throw new ClientException("Failed to read response content from server.", internalParseEx, ClientErrorCode.ServerUnexpectedError);
            }
        }
        

        /// <summary>
        /// The status is checked before the body is read, and the stream is disposed once
        /// deserialization returns or throws.
        /// </summary>
        public static async Task<object> ReadLoginResponse(HttpResponseMessage responseMessage) {
            EnsureSuccessResponse(responseMessage, HttpStatusCode.Unauthorized);
            using (var stream = await responseMessage.Content.ReadAsStreamAsync()) {
                return CheckedDeserialize(LoginResultXmlDeserializer.DeserializeLoginResult, stream);
            }
        }
    }
}
