/*
 * Adds a substring test with a chosen comparison, true when target occurs anywhere in source.
 */
using System;
using System.Reactive.PlatformServices;


namespace Seldavex.Mobile.Client
{
    public  static class StringExtensions
    {
        public static bool Contains(this string source, string target, StringComparison stringComparision) {
            return source.IndexOf(target, stringComparision) >= 0;
        }
    }
}
