/*
 * Declares a factory that creates an HttpMessageHandler, given an Action accepting one.
 */
using System;
using System.Net.Http;
namespace Seldavex.Mobile.Client.Http
{
	public interface IHttpMessageHandlerFactory
	{
		HttpMessageHandler CreateHandler(Action<HttpMessageHandler> initializeMessageHandler);
	}
}
