/*
 * Classifies server names. The public-server check needs an exact, case-insensitive match against
 * two host names. The online check accepts any string that ends with one of five roots.
 */
using System;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
	public static class UriUtil
	{
		#region Helper methods

		public static bool IsSeldavexPublicServer (ServerUri serverUri)
		{
			if (serverUri == null) {
				return false;
			}
			return IsSeldavexPublicServer (serverUri.ServerDisplayName);
		}


		/// <summary>
		/// This is an exact comparison, so a name with an extra subdomain, a port or a path returns
		/// false.
		/// </summary>
		public static bool IsSeldavexPublicServer (string serverName)
		{
			// Compares against valid Seldavex Public urls
			if (serverName == null) {
				return false;
			}

			var publicRoots = new string [] { "public.seldavex.com", "public.seldavexsoftware.com" };

			if (serverName.Equals (publicRoots [0], StringComparison.OrdinalIgnoreCase) ||
				serverName.Equals (publicRoots [1], StringComparison.OrdinalIgnoreCase)) {
				return true;
			}
			return false;
		}

		public static bool IsOnlineUriString (string uriString)
		{
			// Compares against valid Seldavex Online urls
			if (uriString == null) {
				return false;
			}

			// Valid roots
			var onlineRoots = new string [] { "online.seldavex.com", "online.seldavexsoftware.com", "online.dev.devhost.example", "online.vnext.devhost.example", "online-stage.seldavex.com" };
			// Because this uses EndsWith, a prefix such as a scheme or a subdomain still matches,
			// while a trailing slash, port or path makes the result false.
			if (uriString.EndsWith (onlineRoots [0], StringComparison.OrdinalIgnoreCase) ||
				uriString.EndsWith (onlineRoots [1], StringComparison.OrdinalIgnoreCase) ||
				uriString.EndsWith (onlineRoots [2], StringComparison.OrdinalIgnoreCase) ||
				uriString.EndsWith (onlineRoots [3], StringComparison.OrdinalIgnoreCase) ||
				uriString.EndsWith (onlineRoots [4], StringComparison.OrdinalIgnoreCase)) {
				return true;
			}
			return false;
		}

		#endregion
	}
}
