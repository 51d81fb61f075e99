/*
 * Turns an HTTP response for a viz snapshot into an image object. Only a 200 reply whose content
 * type is image/png is read, and its stream goes to the image factory along with the current UTC
 * time. Any other reply raises ClientException with the status code.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Globalization;

using Seldavex.Mobile.Core;


namespace Seldavex.Mobile.Client
{
	public class VizSnapshotResponseReader : IHttpResponseReader
	{
		readonly IImageFactory imageFactory;

		public VizSnapshotResponseReader (IImageFactory imageFactory)
		{
			if (imageFactory == null) {
				throw new ArgumentNullException (nameof (imageFactory));
			}

			this.imageFactory = imageFactory;
		}

		static readonly MediaTypeHeaderValue expectedMediaTypeHeader = new MediaTypeHeaderValue ("image/png");

		public async Task<object> ProcessResponse (HttpResponseMessage responseMessage)
		{
			// Only the media type is compared, ignoring case, so content-type parameters do not
			// affect the match.
			if (responseMessage.StatusCode == HttpStatusCode.OK &&
				   string.Equals (expectedMediaTypeHeader.MediaType, responseMessage.Content.Headers.ContentType.MediaType, 
				       StringComparison.OrdinalIgnoreCase)) {
				// The stream is disposed when this block ends, right after the factory returns, so
				// the factory must finish reading it before returning.
				using (System.IO.Stream messageStream = await responseMessage.Content.ReadAsStreamAsync ()) {
					var result = this.imageFactory.LoadImageFromStream (
						messageStream,
						DateTimeOffset.UtcNow,
						1
					);

					return result;
				}
			} else {
				// A 200 reply with a different content type also ends up here, so the message can
				// report OK as the status.
				throw new ClientException (string.Format (
					CultureInfo.InvariantCulture,
					"Failed to retrieve viz snapshot image from server (HTTP status code {0}).",
					responseMessage.StatusCode
				));
			}
		}
	}
}
