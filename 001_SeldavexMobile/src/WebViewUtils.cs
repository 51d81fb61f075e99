/*
 * Builds a web view user agent by appending the app marker and the installed package's version
 * name to an existing user agent string.
 */
using System;
using Android.App;
using Android.Content.PM;

namespace Seldavex.Mobile
{
	public class WebViewUtils
	{
		const string SeldavexMobileUserAgentStringFormat = "{0} SeldavexMobile/{1}";

		/// <summary>
		/// Appends the app's version name: "X" becomes "X SeldavexMobile/&lt;versionName&gt;".
		/// </summary>
		public static string GetSeldavexUserAgentString(string originalUserAgent)
		{
			// Flags 0 requests the basic package info, which includes VersionName.
			var packageInfo = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0);

			var appVersionName = packageInfo.VersionName;

			return String.Format(SeldavexMobileUserAgentStringFormat, originalUserAgent, appVersionName);
		}
	}
}
