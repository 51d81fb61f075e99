/*
 * Pulls a site name and a workbook/sheet view path out of a URL path with regular expressions.
 * Example: /%23/site/sales/views/Book1/Sheet1 gives site sales and view path Book1/Sheet1.
 */
using System;
using System.Text.RegularExpressions;

namespace Seldavex.Mobile.Core
{
    public static class UrlParser
    {
        /// <summary>
        /// Matches runs of letters, digits, underscores and hyphens, so a match stops at a slash,
        /// dot or query mark.
        /// </summary>
        private const string WordPattern = @"([\w_-]+)";

        private static readonly string pathPattern = string.Format(@"/views/{0}/{1}", WordPattern, WordPattern);
        /// <summary>
        /// Anchored at the start; %23 is the percent-encoded '#'.
        /// </summary>
        private static readonly string sitePattern = string.Format(@"^/%23/site/{0}/", WordPattern);
        /// <summary>
        /// Share-style paths such as /t/sales/... give the site name sales.
        /// </summary>
        private static readonly string siteSharePattern = string.Format(@"^/t/{0}/", WordPattern);

        public static string ParseSiteName(string fullPath)
        {
            var siteName = String.Empty;

            var matches = Regex.Match(fullPath, sitePattern);
            if (matches.Success)
            {
                siteName = (matches.Groups[1]).Value;
            }
            else
            {
                matches = Regex.Match(fullPath, siteSharePattern);
                if (matches.Success)
                {
                    siteName = (matches.Groups[1]).Value;
                }
            }
            // Empty when neither pattern matches.
            return siteName;
        }

        public static string ParseViewPath(string fullPath)
        {
            var workbookPath = String.Empty;
            var sheetPath = String.Empty;

            // Not anchored, so the first /views/ segment anywhere in the path is used.
            var matches = Regex.Match(fullPath, pathPattern);
            if (!matches.Success || matches.Groups.Count != 3)
            {
                throw new FormatException("Invalid path");
            }
            workbookPath = (matches.Groups[1]).Value;
            sheetPath = (matches.Groups[2]).Value;

            return $"{workbookPath}/{sheetPath}";
        }
    }
}
