/*
 * Declares a factory that produces IHttpClientSession instances for sending requests.
 */
namespace Seldavex.Mobile.Client.Http
{
	public interface IHttpClientSessionFactory
	{
		IHttpClientSession CreateClientSession();
	}
}
