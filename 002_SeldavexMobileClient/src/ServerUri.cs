using System;

using Newtonsoft.Json;

using Seldavex.Mobile.Core.Logging;
using Seldavex.Mobile.Resources;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Describes the address of a Seldavex Server.
    /// </summary>
    /// <remarks>Must use either https or http. The host name may not contain path information.</remarks>
    [JsonObject(MemberSerialization.OptIn)]
    public sealed partial class ServerUri
    {
        /// The 'http scheme' in "http://" format - including the scheme delimiter
        private const string HttpWithDelimiter = "http://";

        /// The 'https scheme' in "https://" format - including the scheme delimiter
        private const string HttpsWithDelimiter = "https://";

        /// The delimiter to use when combining a scheme + host name
        private const string SchemeDelimiter = "://";

        /// The 'http' scheme
        public const string HttpScheme = "http";

        /// The 'https' scheme
        public const string HttpsScheme = "https";

        /// The Uri of this server
        /// NOTE: This object must always be absolute!
        /// NOTE: This object must always use one of the supported Uri schemes.
        [JsonProperty]
        private readonly Uri uri;

        /// The identity function - required for initializing mappers to a "no-op"
        private static T Identity<T>(T value) => value;

        /// A function that takes a domain name that contains Unicode (ie. non-ASCII) characters and
        /// converts it to a domain name that only contains ASCII characters.
        /// It's default implementation is s => s - ie. identity function
        public static Func<string, string> UnicodeDomainToAsciiMapper {
            get {
                return unicodeDomainToAsciiMapper;
            }
            set {
                if (value == null) {
                  // A null mapper is replaced by identity, so the mapper is never null when it is
                  // called.
                  value = Identity;
                }
                unicodeDomainToAsciiMapper = value;
            }
        }
        private static Func<string, string> unicodeDomainToAsciiMapper = Identity;

        /// A function that does the opposite of UnicodeDomainToAsicMapper
        public static Func<string, string> AsciiDomainToUnicodeMapper {
            get {
                return asciiDomainToUnicodeMapper;
            }
            set {
                if (value == null) {
                  value = Identity;
                }
                asciiDomainToUnicodeMapper = value;
            }
        }
        private static Func<string, string> asciiDomainToUnicodeMapper = Identity;

        /// Here only for the benefit of JSON serialization - do not use
        [Obsolete("Constructor is to only be used for JSON deserialization", true)]
        [JsonConstructor]
        public ServerUri(Uri uri) {
            this.uri = uri;
        }

        /// Initialzier
        /// ArgumentNullExceptionThrown when the serverName argument is <c>null</c>.
        /// FormatException when the server name is not a valid server name.
        /// <c>serverName</c> argument must be a host name.
        public ServerUri(string serverName, bool useSecureConnection, int? port = null) {
            if (serverName == null)
                throw new ArgumentNullException("serverName");

            // The raw name is validated before mapping. For example, "bücher.example" must pass
            // CheckHostName before it becomes ASCII.
            if (Uri.CheckHostName(serverName) == UriHostNameType.Unknown) {
                throw new FormatException("Server name is invalid.");
            }

            var scheme = useSecureConnection ? HttpsScheme : HttpScheme;

            // Mapping must occur after validating the host name otherwise validation will will fail.
            var mappedServerName = UnicodeDomainToAsciiMapper(serverName);

            // A port of -1 tells UriBuilder to use the scheme's default port, so no port appears
            // in the string.
            this.uri = new UriBuilder(scheme, mappedServerName, port ?? -1 /* default port */).Uri;
        }

        /// Initializer
        public ServerUri(string serverName): this(serverName, useSecureConnection: true) {}

        public static ServerUri OnlineServerUri => new ServerUri("online.seldavex.com");

        /// The name of the server as can be displayed to the user.
        public string ServerDisplayName {
            get {
                // The Online server always shows a fixed display name instead of its host.
                if (IsOnline) {
                    return Strings.SeldavexOnlineServerDisplayName;
                }
                return AsciiDomainToUnicodeMapper(uri.Host);
            }
        }

        /// Indicates whether or not this ServerUri identifies the Seldavex Online server.
        public bool IsOnline => UriUtil.IsOnlineUriString(uri.Host);

        /// Indicates whether or not the server address uses the https scheme.
        public bool UsesSecureConnection => string.Equals(HttpsScheme, uri.Scheme, StringComparison.OrdinalIgnoreCase);

        /// Gets the underlying <see cref="Uri"/> value as a string.
        public override string ToString() => uri.AbsoluteUri;
        
        public override bool Equals(object obj) {
            var otherServerUri = obj as ServerUri;
            if (otherServerUri == null)
                return false;

            // Equality compares the whole Uri, so http and https for the same host are not equal.
            return this.uri.Equals(otherServerUri.uri);
        }

        public override int GetHashCode() {
            return this.uri.GetHashCode();
        }

        public static implicit operator Uri(ServerUri serverUri) {
            if (serverUri == null)
                return null;

            return serverUri.uri;
        }

        /// Convert a Uri to a ServerUri
        /// Thrown when the uri argument is <c>null</c>.
        /// Thrown when <c>uri</c> is not absolute or uses a non-standard http scheme.
        public static explicit operator ServerUri(Uri uri) {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));

            if (!uri.IsAbsoluteUri)
                throw new ArgumentOutOfRangeException(nameof(uri), uri, "Uri must be absolute in order to be converted to a ServerUri.");


            var scheme = uri.Scheme;
            if (scheme.StartsWith(HttpScheme, StringComparison.OrdinalIgnoreCase)) {
                // both "http" and "https" match, fortunately "http" is a prefix of "https"

                switch (scheme.Length) {
                    case 4:  // length of http
                        return new ServerUri(uri, useSecureConnection: false);

                    case 5:  // length of https
                        // Checks that the fifth character is 's', so only "https" is accepted and
                        // a scheme like "httpx" is rejected.
                        if (scheme[HttpsScheme.Length - 1] == HttpsScheme[HttpsScheme.Length - 1]) {
                            return new ServerUri(uri, useSecureConnection: true);
                        }
                        break;
                }
            }
            throw new ArgumentOutOfRangeException(nameof(uri), uri, "Uri must be use either the 'http' or 'https' scheme.");
        }

        /// Looks for a http or https URL at the beginning of the string.
        /// True if a server Uri is found.
        /// When true, the isInferred parameter returns true only when no scheme is present in the uriString.
        /// In thi case, the inferSecureConnection parameter is used to determine which scheme to use.
        public static bool TryParse(string uriString, bool inferSecureConnection, out ServerUri serverUri, out bool isInferred) {
            serverUri = null;
            isInferred = false;

            if (string.IsNullOrEmpty(uriString))
                return false;

            try {
                // An ArgumentException from the mapper is ignored, and the original string is used
                // unchanged.
                uriString = UnicodeDomainToAsciiMapper(uriString);
            } catch (ArgumentException) {
                // Ignore and continue, maybe it's an IP address?
            }

            if (!HasAScheme(uriString)) {
                // Add default scheme based on inferSecureConnection
                uriString = (inferSecureConnection ? HttpsWithDelimiter : HttpWithDelimiter) + uriString;
                isInferred = true;
            }

            // The Online server is forced to lower case and https, and is never reported as
            // inferred, even when the scheme was added above.
            if (UriUtil.IsOnlineUriString(uriString)) {
                uriString = uriString.ToLower();
                uriString = uriString.Replace(HttpWithDelimiter, HttpsWithDelimiter);
                isInferred = false;
            }

            if (!IsSchemeSupported(uriString))
                return false;

            var inferredSecureConnection = IsHttps(uriString);

            Uri uri;
            // Both checks must pass; otherwise serverUri stays null and the method returns false.
            if (Uri.TryCreate(uriString, UriKind.Absolute, out uri) && Uri.CheckHostName(uri.Host) != UriHostNameType.Unknown) {
                serverUri = new ServerUri(uri, inferredSecureConnection);
            }

            return serverUri != null;
        }

        /// True if the uri string has a scheme
        private static bool HasAScheme(string uriString) => uriString.IndexOf(SchemeDelimiter, StringComparison.Ordinal) != -1;

        /// True if the scheme is 'http:' or 'https:'
        private static bool IsSchemeSupported(string uriString) => IsHttp(uriString) || IsHttps(uriString);

        /// True if the scheme is 'https:'
        private static bool IsHttps(string uriString) => uriString.StartsWith(HttpsWithDelimiter, StringComparison.OrdinalIgnoreCase);

        /// True if the scheme is 'http:'
        private static bool IsHttp(string uriString) => uriString.StartsWith(HttpWithDelimiter, StringComparison.OrdinalIgnoreCase);
        
    }
}
