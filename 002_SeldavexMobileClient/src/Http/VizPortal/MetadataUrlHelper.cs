/*
 * Builds a relative view URL from a sheet path, and recovers the sheet path from a view URL.
 */
using System;
using System.Text.RegularExpressions;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public static class MetadataUrlHelper
    {
        public static string CreateViewSheetRelativeUrl(string sheetPath)
        {
            if (sheetPath == null)
                throw new ArgumentNullException(nameof(sheetPath));

            return $"/views/{sheetPath}?{UrlParametersHelper.ViewUrlQueryParameters}";
        }

        public static string ParseSheetPath(string viewUrl)
        {
            if (viewUrl == null)
                throw new ArgumentNullException(nameof(viewUrl));

            // The capture needs a slash after /views/, so ".../views/Sales/Overview?:embed=y"
            // yields "Sales/Overview". A URL with no such slash throws ArgumentException.
            var match = new Regex(@"/views/(.*/[^\?]+)").Match(viewUrl);
            if (match.Success && match.Groups.Count == 2)
                return match.Groups[1].Value;
            else
                throw new ArgumentException("Cannot find sheet path");
        }
    }
}
