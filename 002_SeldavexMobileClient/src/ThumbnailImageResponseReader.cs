using System;
using System.Globalization;
using System.Net;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
    //
    // An implementation of IHttpResponseReader that converts a sheetItem response to an IImage instance.
    //
    public sealed class ThumbnailImageResponseReader : IHttpResponseReader
    {
        // imageFactory
        //    The image factory to use to load the image from the stream.
        public ThumbnailImageResponseReader(IImageFactory imageFactory)
        {
            if (imageFactory == null)
                throw new ArgumentNullException(nameof(imageFactory));

            this.imageFactory = imageFactory;
        }


        // responseMessage
        //    The HTTP response message to convert.
        // 
        // Returns:
        //    An instance of IImage reflecting the image returned in the response.
        public async Task<object> ProcessResponse(System.Net.Http.HttpResponseMessage responseMessage)
        {
            // Only 200 with a PNG content type, compared without case, is read as an image. A
            // missing content type goes to the exception.
            if (responseMessage.StatusCode == HttpStatusCode.OK && string.Equals(responseMessage.Content.Headers.ContentType?.MediaType, expectedMediaTypeHeader.MediaType, StringComparison.OrdinalIgnoreCase))
            {
                // The stream is disposed after loading, so the factory must copy what it needs
                // before returning.
                using (var imageStream = await responseMessage.Content.ReadAsStreamAsync())
                    return this.imageFactory.LoadImageFromStream(imageStream, DateTimeOffset.UtcNow, scaleFactor: 1); // caching won't be here - see SheetImageResponseReader
            }

            // Any other status or media type is reported as a communications failure. The message
            // gives the status even when only the type was wrong.
            throw new ClientException(string.Format(CultureInfo.InvariantCulture, "Failed to retrieve thumbnail image from server (HTTP status code {0}).", responseMessage.StatusCode), ClientErrorCode.ServerUnexpectedError);
        }


        private readonly IImageFactory imageFactory; // as specified in constructor
        private static readonly MediaTypeHeaderValue expectedMediaTypeHeader = new MediaTypeHeaderValue("image/png");
    }
}
