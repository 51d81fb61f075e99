using System;
using System.Net;
using System.Net.Http;

namespace Seldavex.Mobile.Client.Http
{
	/// <summary>
	/// Builds the app's handler chain around one cookie manager that keeps the HttpClient cookies in
	/// step with the web view's. Redirects are left to HttpClientSession.
	/// </summary>
	public sealed class ConfigurableHttpMessageHandlerFactory : IHttpMessageHandlerFactory
	{
		private ConfigurableHttpMessageHandlerFactory(IHttpCookieManager cookieManager)
		{
			CookieManager = cookieManager;
		}

		public IHttpCookieManager CookieManager { get; }

		public static ConfigurableHttpMessageHandlerFactory Create()
		{
			return new ConfigurableHttpMessageHandlerFactory(new AndroidHttpCookieManager(new CookieContainer()));
		}

		public HttpMessageHandler CreateHandler(Action<HttpMessageHandler> initializeMessageHandler)
		{
			var clientHandler = new SimpleHttpMessageHandler
			{
				CookieContainer = CookieManager.CookieContainer,
				AllowAutoRedirect = false
			};
			initializeMessageHandler?.Invoke(clientHandler);

			return new CookieHandlingMessageHandler(CookieManager,
				new ProxyAuthenticationMessageHandler(CookieManager, new LoggingMessageHandler(clientHandler)));
		}
	}
}
