/*
 * Parses the server's sign-in description XML into an AuthInfo, reading each known child element
 * and filling in defaults for absent ones. The document is loaded through SafeXDocument and its
 * root name is checked; the helpers below then read method urls, versions and required children.
 * Failures to parse the XML itself, or its booleans, enum names and version numbers, surface as
 * XmlException, FormatException, ArgumentException or OverflowException. All of these are
 * rewrapped as InvalidObjectDataException, the same type the checks here throw, so callers see one
 * failure type for unreadable data.
 */
namespace Seldavex.Mobile.Client.Http {
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    using Seldavex.Mobile.Core;

    /// <summary>
    /// Reads the reply of /manual/auth?format=xml, one element per AuthInfo property, for example:
    /// <code>
    /// &lt;authInfo&gt;
    ///   &lt;serverMethods&gt;
    ///     &lt;loginUrl&gt;&lt;url&gt;/auth/saml&lt;/url&gt;&lt;useSsl&gt;false&lt;/useSsl&gt;&lt;/loginUrl&gt;
    ///     &lt;kerberosLoginUrl&gt;&lt;url&gt;/auth/kerberos&lt;/url&gt;&lt;useSsl&gt;false&lt;/useSsl&gt;&lt;/kerberosLoginUrl&gt;
    ///     &lt;logoutUrl&gt;&lt;url&gt;/auth/logout&lt;/url&gt;&lt;useSsl&gt;false&lt;/useSsl&gt;&lt;/logoutUrl&gt;
    ///   &lt;/serverMethods&gt;
    ///   &lt;publicKey&gt;&lt;modulus&gt;c0ffee01&lt;/modulus&gt;&lt;exponent&gt;010001&lt;/exponent&gt;&lt;keyIdentifier&gt;k1&lt;/keyIdentifier&gt;&lt;/publicKey&gt;
    ///   &lt;httpPort&gt;80&lt;/httpPort&gt;
    ///   &lt;sslEnabled&gt;false&lt;/sslEnabled&gt;
    ///   &lt;sslPort&gt;443&lt;/sslPort&gt;
    ///   &lt;multipleSitesEnabled&gt;true&lt;/multipleSitesEnabled&gt;
    ///   &lt;needsCredentials&gt;true&lt;/needsCredentials&gt;
    ///   &lt;authenticationTypes&gt;&lt;authenticationType&gt;Local&lt;/authenticationType&gt;&lt;authenticationType&gt;Saml&lt;/authenticationType&gt;&lt;/authenticationTypes&gt;
    ///   &lt;version&gt;
    ///     &lt;apiVersion&gt;0.31&lt;/apiVersion&gt;&lt;serverApiVersion&gt;3.1&lt;/serverApiVersion&gt;&lt;documentVersion&gt;9.1&lt;/documentVersion&gt;
    ///     &lt;mobileApiVersion&gt;2.40&lt;/mobileApiVersion&gt;&lt;productVersion&gt;10.1&lt;/productVersion&gt;
    ///     &lt;externalVersion&gt;10.1.0&lt;/externalVersion&gt;&lt;build&gt;10100.0.0&lt;/build&gt;&lt;publishingMethod&gt;server&lt;/publishingMethod&gt;
    ///   &lt;/version&gt;
    /// &lt;/authInfo&gt;
    /// </code>
    /// Every element is optional. authenticationType holds a name or number of AuthenticationType.
    /// Versions are "major.minor[.build[.revision]]". An optional
    /// &lt;siteSamlAuthentication&gt;&lt;siteSamlUrl&gt;&lt;url&gt;/vizportal/api/saml&lt;/url&gt;&lt;siteIdentifier&gt;sales&lt;/siteIdentifier&gt;&lt;/siteSamlUrl&gt;&lt;/siteSamlAuthentication&gt;
    /// makes SAML sign-in start at that url instead of loginUrl.
    /// </summary>
    public static class AuthInfoXmlDeserializer {
        public static AuthInfo Deserialize(Stream stream) {
            try {
                var root = SafeXDocument.Load(stream).Root;
                // A document without a root, or with another root name, is rejected before any
                // field is read.
                if (root == null || root.Name.LocalName != "authInfo") {
                    throw new InvalidObjectDataException("The server information has no authInfo element.");
                }

                // Each of these may be null; the initializer below substitutes an empty
                // ServerMethodList or ServerVersion, or a null key, for a missing section.
                var methods = root.Element("serverMethods");
                var key = root.Element("publicKey");
                var version = root.Element("version");
                // The null-conditional chain yields null if either level is missing, which selects
                // SiteSamlAuthentication.Empty below.
                var siteSamlUrl = root.Element("siteSamlAuthentication")?.Element("siteSamlUrl");
                // The explicit XElement casts return null for a missing element, so absent strings
                // stay null and absent booleans become false through GetValueOrDefault. A present
                // boolean must read true, false, 1 or 0, otherwise the cast throws
                // FormatException. Authentication types are trimmed and parsed case-insensitively,
                // so " saml " gives Saml and a number is accepted, while an unknown name throws
                // ArgumentException. A present publicKey must hold all three of its children.
                return new AuthInfo {
                    ServerMethods = methods == null ? new ServerMethodList() : new ServerMethodList {
                        LoginUrl = ReadMethodUrl(methods, "loginUrl"),
                        KerberosLoginUrl = ReadMethodUrl(methods, "kerberosLoginUrl"),
                        LogoutUrl = ReadMethodUrl(methods, "logoutUrl"),
                        ProjectsUrl = ReadMethodUrl(methods, "projectsUrl"),
                        ViewsUrl = ReadMethodUrl(methods, "viewsUrl"),
                        WorkbooksUrl = ReadMethodUrl(methods, "workbooksUrl"),
                        FavoriteIdentifierListUrl = ReadMethodUrl(methods, "favoriteIdentifierListUrl"),
                        SetFavoriteUrl = ReadMethodUrl(methods, "setFavoriteUrl"),
                        WhoAmIUrl = ReadMethodUrl(methods, "whoAmIUrl"),
                        UsersUrl = ReadMethodUrl(methods, "usersUrl"),
                        TagsUrl = ReadMethodUrl(methods, "tagsUrl")
                    },
                    PublicKey = key == null ? null : new EncryptionPublicKey(
                        Required(key, "modulus"), Required(key, "exponent"), Required(key, "keyIdentifier")),
                    HttpPort = (string)root.Element("httpPort"),
                    SslEnabled = ((bool?)root.Element("sslEnabled")).GetValueOrDefault(),
                    SslPort = (string)root.Element("sslPort"),
                    MultipleSitesEnabled = ((bool?)root.Element("multipleSitesEnabled")).GetValueOrDefault(),
                    NeedsCredentials = ((bool?)root.Element("needsCredentials")).GetValueOrDefault(),
                    AuthenticationTypes = (root.Element("authenticationTypes")?.Elements("authenticationType") ?? Enumerable.Empty<XElement>())
                        .Select(e => (AuthenticationType)Enum.Parse(typeof(AuthenticationType), e.Value.Trim(), true)).ToArray(),
                    Version = version == null ? new ServerVersion() : new ServerVersion {
                        ApiVersion = ReadVersion(version, "apiVersion"),
                        ServerApiVersion = ReadVersion(version, "serverApiVersion"),
                        DocumentVersion = ReadVersion(version, "documentVersion"),
                        MobileApiVersion = ReadVersion(version, "mobileApiVersion"),
                        ProductVersion = (string)version.Element("productVersion"),
                        ExternalVersion = (string)version.Element("externalVersion"),
                        Build = (string)version.Element("build"),
                        PublishingMethod = (string)version.Element("publishingMethod")
                    },
                    SiteSamlAuthentication = siteSamlUrl == null ? SiteSamlAuthentication.Empty
                        : new SiteSamlAuthentication(new SiteSamlUrl(Required(siteSamlUrl, "url"), Required(siteSamlUrl, "siteIdentifier")))
                };
            } catch (Exception ex) when (ex is XmlException || ex is FormatException || ex is ArgumentException || ex is OverflowException) {
                // The original exception is kept as the inner one.
                throw new InvalidObjectDataException("The server information could not be read.", ex);
            }
        }

        /// <summary>
        /// Returns null for an absent method; a present one must contain url, and a missing useSsl
        /// means false.
        /// </summary>
        static ServerMethodUrl ReadMethodUrl(XElement methods, string name) {
            var method = methods.Element(name);
            return method == null ? null : new ServerMethodUrl(Required(method, "url"), ((bool?)method.Element("useSsl")).GetValueOrDefault());
        }

        /// <summary>
        /// Empty or blank text yields null. Otherwise the trimmed text must have two to four
        /// numeric parts: "3.1" becomes version 3.1 before Canonicalize, "3" throws
        /// ArgumentException and "3.x" throws FormatException.
        /// </summary>
        static Version ReadVersion(XElement version, string name) {
            var value = (string)version.Element(name);
            return string.IsNullOrWhiteSpace(value) ? null : Version.Parse(value.Trim()).Canonicalize();
        }

        /// <summary>
        /// Only a missing element fails here; an empty element returns the empty string.
        /// </summary>
        static string Required(XElement parent, string name) {
            var value = (string)parent.Element(name);
            if (value == null) {
                throw new InvalidObjectDataException(string.Format("The element {0} has no {1}.", parent.Name.LocalName, name));
            }
            return value;
        }
    }
}
