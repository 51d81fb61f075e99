/*
 * Turns the HTTP reply to a sheet image request into an image object, using the request's scale
 * factor and the injected image factory. A 200 yields a loaded image and a 304 yields null. A 401
 * throws AuthenticationFailureException. Any other status throws a ClientException whose error
 * code is picked from the first server error in the JSON body.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class SheetImageResponseReader : IHttpResponseReader
    {
        private readonly SheetImageRequestMessage requestMessage;
        private readonly IImageFactory imageFactory;

        public SheetImageResponseReader(SheetImageRequestMessage requestMessage, IImageFactory imageFactory)
        {
            if (requestMessage == null)
            {
                throw new ArgumentNullException(nameof(requestMessage));
            }
            if (imageFactory == null)
            {
                throw new ArgumentNullException(nameof(imageFactory));
            }

            this.requestMessage = requestMessage;
            this.imageFactory = imageFactory;
        }

        public async Task<object> ProcessResponse(HttpResponseMessage responseMessage)
        {
            if (responseMessage.StatusCode == HttpStatusCode.OK)
            {
                // The stream is disposed on leaving this block, so LoadImageFromStream must have
                // read all it needs before it returns.
                using (var stream = await responseMessage.Content.ReadAsStreamAsync())
                {
                    // A missing Last-Modified header is passed on as DateTimeOffset.MinValue
                    // rather than null.
                    var modifiedDate = responseMessage.Content.Headers.LastModified ?? DateTimeOffset.MinValue;
                    var image = imageFactory.LoadImageFromStream(stream, modifiedDate, requestMessage.ScaleFactor);
                    if (image == null)
                    {
                        throw new ClientException("Unable to load image from server response.", ClientErrorCode.Unspecified);
                    }

                    return image;
                }
            }
            else if (responseMessage.StatusCode == HttpStatusCode.NotModified)
            {
                return null;
            }
            else if (responseMessage.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new AuthenticationFailureException();
            }
            else
            {
                // This stays Unspecified when there is no body or when the first error code is
                // none of the three below. SheetIsInaccessible maps to SheetImageViewError, and
                // SheetRenderFailure and the code right after it (243000 and 243001) map to
                // SheetImageDataSourceError.
                var errorCode = ClientErrorCode.Unspecified;
                if (responseMessage.Content != null)
                {
                    var errorResponse = await VizPortalResponseReader.ReadJsonResponse<ErrorResponse>(responseMessage);

                    var errcode = errorResponse.Result.Errors[0].Code;
                    const int SheetIsInaccessible = 242000;
                    const int SheetRenderFailure = 243000;

                    switch (errcode)
                    {
                        case SheetIsInaccessible:
                            errorCode = ClientErrorCode.SheetImageViewError;
                            break;

                        case SheetRenderFailure:
                        case SheetRenderFailure + 1:
                            errorCode = ClientErrorCode.SheetImageDataSourceError;
                            break;
                    }
                }

                // The status is interpolated as its enum name, e.g. NotFound, whereas
                // EnsureSuccessResponse prints the number.
                throw new ClientException(
                    $"Failed to retrieve sheet image from server (HTTP status code {responseMessage.StatusCode}).",
                    errorCode);
            }
        }
    }
}
