/*
 * Builds OAuth client identifiers by appending a fixed role name, "primary" or "background", to a
 * device identifier with a slash.
 */
using System;

using Seldavex.Mobile.Client.Http;

namespace Seldavex.Mobile
{
    public static class SlimOAuthClientIdentifiers
    {
        public static string GetPrimaryIdentifier(string deviceIdentifier)
        {
            return GetClientIdentifier(deviceIdentifier, "primary");
        }

        public static string GetBackgroundIdentifier(string deviceIdentifier)
        {
            return GetClientIdentifier(deviceIdentifier, "background");
        }

        /// <summary>
        /// For device "abc" and role "primary" this returns "abc/primary"; a null device throws
        /// ArgumentNullException and an empty one ArgumentOutOfRangeException.
        /// </summary>
        static string GetClientIdentifier(string deviceIdentifier, string clientIdentifier)
        {
            if (deviceIdentifier == null)
                throw new ArgumentNullException("deviceIdentifier");
            if (deviceIdentifier.Length == 0)
                throw new ArgumentOutOfRangeException("deviceIdentifier");
            return string.Format("{0}/{1}", deviceIdentifier, clientIdentifier);
        }
    }
}
