using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client.Http
{
	/// <summary>
	/// Interface abstracting the client version of HttpClient from .NET 4.0. Limits a client's ability to make default 
	/// calls to HttpClient and enforces usage of the specific options available for client apps.
	/// </summary>
	public interface IHttpClientSession
	{
		/// <summary>
		/// Send asynchronous request to Server;
		/// </summary>
		/// <param name="request">HttpRequestMessage to send</param>
		/// <param name="cancellationToken">CancellationToken passed from the caller</param>
		/// <returns>A task that when completed, contains a HttpResponseMessage</returns>
		Task<HttpResponseMessage> SendRequest(HttpRequestMessage request, CancellationToken cancellationToken);

	}
}
