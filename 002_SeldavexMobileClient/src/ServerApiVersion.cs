/*
 * Decides whether a server can be used. Its API version must fall in the closed range from the
 * minimum to the current version, and its document version must be at least 9.1.
 */
using System;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    public static class ServerApiVersion
    {
        private static readonly Version MinimumServerApiVersion = new Version(0, 31).Canonicalize();   // enforce vizportal based servers
        /// <summary>
        /// Example: with both bounds at 0.31, an API version of 0.30 or 0.32 fails the range check.
        /// </summary>
        private static readonly Version CurrentServerApiVersion = new Version(0, 31).Canonicalize();
        private static readonly Version MinimumServerDocumentVersion = new Version(9, 1).Canonicalize();

        public static bool IsServerVersionSupported(ServerVersion serverVersion)
        {
            // Both checks must pass; && skips the document check when the API version fails.
            return ServerApiVersion.IsServerApiVersionSupported(serverVersion.ApiVersion) &&
                   ServerApiVersion.IsSupportedDocumentVersion(serverVersion.DocumentVersion);
        }

        public static bool IsSupportedDocumentVersion(Version documentVersion)
        {
            return documentVersion >= ServerApiVersion.MinimumServerDocumentVersion;
        }

        public static bool IsServerApiVersionSupported(Version apiVersion)
        {
            // Under Version's operators a null apiVersion compares below the minimum, so this
            // returns false for null.
            return apiVersion >= ServerApiVersion.MinimumServerApiVersion
                   && apiVersion <= ServerApiVersion.CurrentServerApiVersion;
        }
    }
}
