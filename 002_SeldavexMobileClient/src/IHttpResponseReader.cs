using System.Net.Http;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Handles reading HttpResponses from an HttpClient.
    /// </summary>
    public interface IHttpResponseReader
    {
        /// <summary>
        /// Converts a completed HttpResponseMessage to a more useful object based on the content type and status.
        /// </summary>
        Task<object> ProcessResponse(HttpResponseMessage responseMessage);
    }
}
