using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Android.Webkit;

namespace Seldavex.Mobile.Client.Http
{
	public static class CookieManagerExtensions
	{
		/// <summary>
		/// The cookies the web view would send to uri, read from its "name=value; ..." string.
		/// </summary>
		public static IEnumerable<Cookie> GetCookies(this CookieManager cookieManager, Uri uri)
		{
			var cookies = cookieManager.GetCookie(uri.AbsoluteUri);
			if (string.IsNullOrEmpty(cookies))
			{
				return Enumerable.Empty<Cookie>();
			}

			return cookies.Split(';')
				.Select(pair => pair.Split(new[] { '=' }, 2))
				.Where(pair => pair[0].Trim().Length > 0)
				.Select(pair => new Cookie(pair[0].Trim(), pair.Length > 1 ? pair[1].Trim() : string.Empty, "/", uri.Host))
				.ToList();
		}
	}
}
