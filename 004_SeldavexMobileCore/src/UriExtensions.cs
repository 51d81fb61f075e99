using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Seldavex.Mobile.Core
{
	public static class UriExtensions
	{
		public static Uri EncodeHashIndexPage(this Uri uri)
		{
			// Encoding "#" keeps a hash-routed page path from being cut off as a URI fragment.
			// Only the exact "/#/" sequence is replaced.
			return new Uri(uri.OriginalString.Replace("/#/", $"/{WebUtility.UrlEncode("#")}/"));
		}

		/// <summary>
		///   Parse the URI query and build a dictionary of key value pairs.
		///   If the dictionary contains repeated keys, only the first item (in order) will be returned.
		/// </summary>
		public static IDictionary<string, string> ParseQueryString(this Uri uri)
		{
			if (uri == null)
				throw new ArgumentNullException(nameof(uri));
			return ParseQueryString(uri.Query);
		}

		/// <summary>
		/// A null query is treated as empty. Keys compare case-insensitively and the first
		/// occurrence wins. An item without "=" has no second element and makes ToDictionary throw.
		/// Values are split on every "=", so anything after a second "=" is dropped. Keys and
		/// values are not URL-decoded.
		/// </summary>
		public static IDictionary<string, string> ParseQueryString(this string query)
		{
			query = query ?? string.Empty;
			if (query.StartsWith("?"))
				query = query.Substring(1);
			return query.Split(QUERY_SEPARATOR)
				.Where(item => !string.IsNullOrEmpty(item))
				.Select(item => item.Split(KEY_VALUE_SEPARATOR))
				.Distinct(new KeyEqualityComparer())
				.ToDictionary(pair => pair[0], pair => pair[1]);
		}

		#region Private

		private static readonly char[] QUERY_SEPARATOR = {'&'};
		private static readonly char[] KEY_VALUE_SEPARATOR = {'='};

		private class KeyEqualityComparer : IEqualityComparer<string[]>
		{
			public bool Equals(string[] x, string[] y)
			{
				return string.Compare(x[0], y[0], StringComparison.OrdinalIgnoreCase) == 0;
			}

			public int GetHashCode(string[] obj)
			{
				return StringComparer.OrdinalIgnoreCase.GetHashCode(obj[0]);
			}
		}

		#endregion
	}
}
