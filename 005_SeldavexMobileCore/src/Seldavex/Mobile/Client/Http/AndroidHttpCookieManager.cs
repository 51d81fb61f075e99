/*
 * Mirrors cookies between the HTTP client's CookieContainer and Android's shared WebKit
 * CookieManager by overriding the native-store hooks of HttpCookieManager.
 */
using System;
using System.Net;
using System.Net.Http;
using Android.Webkit;

namespace Seldavex.Mobile.Client.Http
{
	/// <summary>
	/// The native store is the web view's CookieManager, so cookies set by either side reach the
	/// other.
	/// </summary>
	public sealed class AndroidHttpCookieManager : HttpCookieManager
	{
		public AndroidHttpCookieManager(CookieContainer cookieContainer) : base(cookieContainer)
		{
		}

		protected override void AddNativeCookie(Uri cookieUri, string cookieName, string cookieValue)
		{
			// Written as a bare name=value pair, so no path, expiry or flags are set.
			CookieManager.Instance.SetCookie(cookieUri.AbsoluteUri, cookieName + "=" + cookieValue);
		}

		protected override void CopyCookiesFromNativeStorage(Uri requestUri)
		{
			foreach (var cookie in CookieManager.Instance.GetCookies(requestUri))
			{
				CookieContainer.Add(requestUri, cookie);
			}
		}

		protected override void UpdateCookiesFromResponse(HttpResponseMessage response)
		{
			var url = response.RequestMessage.RequestUri.AbsoluteUri;
			// Each Set-Cookie header is stored as it arrived, attributes included, under the
			// request's url.
			foreach (var setCookie in response.Headers.GetValues(SetCookieHeader))
			{
				CookieManager.Instance.SetCookie(url, setCookie);
			}
		}

		protected override void DeleteAllCookiesFromNativeStorage()
		{
			// Clears every WebKit cookie, not only this server's.
			CookieManager.Instance.RemoveAllCookie();
		}
	}
}
