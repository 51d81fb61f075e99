/*
 * Turns an HTTP response into an image when the server answers 200 with a JPEG body. Any other
 * response raises a ClientException that names the status code.
 */
namespace Seldavex.Mobile.Client
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using System.Net;
    using System.Globalization;
    using Seldavex.Mobile.Core;

    /// <summary>
    /// Reads and processes user image responses returned by the REST API.
    /// Interprets non-image responses as errors.
    /// </summary>
    public class UserImageResponseReader : IHttpResponseReader
    {
        private static readonly MediaTypeHeaderValue expectedMediaTypeHeader =
            new MediaTypeHeaderValue("image/jpeg");

        private readonly IImageFactory imageFactory;

        public UserImageResponseReader (IImageFactory imageFactory)
        {
            if(null == imageFactory)
            {
                throw new ArgumentNullException(nameof(imageFactory));
            }
            this.imageFactory = imageFactory;
        }

        public async Task<object> ProcessResponse(HttpResponseMessage responseMessage)
        {
            // Both conditions must hold. A 200 labelled IMAGE/JPEG passes because the media type
            // comparison ignores case. A 200 with image/png, or a 404 with image/jpeg, throws.
            if (responseMessage.StatusCode == HttpStatusCode.OK &&
                String.Equals(responseMessage.Content.Headers.ContentType.MediaType,
                expectedMediaTypeHeader.MediaType, StringComparison.OrdinalIgnoreCase))
            {
                // The stream is disposed when the using block ends, so LoadImageFromStream has to
                // consume what it needs before it returns.
                using (var inStream = await responseMessage.Content.ReadAsStreamAsync())
                {
                    return this.imageFactory.LoadImageFromStream(inStream, DateTimeOffset.UtcNow, 1);
                }
            }
            else
            {
                // The status is formatted with the invariant culture, so for example a 404
                // produces "HTTP status code NotFound".
                throw new ClientException(String.Format(CultureInfo.InvariantCulture,
                    "Failed to retrieve user profile image from server (HTTP status code {0}).",
                    responseMessage.StatusCode), ClientErrorCode.ServerUnexpectedError);
            }
        }
    }
}
