/*
 * SiteSamlAuthentication wraps an optional SiteSamlUrl. AuthInfo collects what the auth-info
 * request is parsed into: the endpoint list, encryption key, ports, SSL and multi-site flags,
 * whether credentials are needed, authentication types, server version and site SAML settings.
 */
namespace Seldavex.Mobile.Client.Http {
    using Seldavex.Mobile.Core;
    using System;

    public sealed class SiteSamlAuthentication {
        public SiteSamlUrl SiteSamlUrl { get; private set; }
        public SiteSamlAuthentication(SiteSamlUrl siteSamlUrl) {
            this.SiteSamlUrl = siteSamlUrl;
        }
        /// <summary>
        /// Shared instance whose SiteSamlUrl is null, used to mean that no site SAML setup is
        /// present.
        /// </summary>
        public static SiteSamlAuthentication Empty = new SiteSamlAuthentication((SiteSamlUrl)null);
    }

    public sealed class AuthInfo {
        // Server Methods
        public ServerMethodList ServerMethods;

        // Encryption
        public EncryptionPublicKey PublicKey { get; set; }

        // Non-Secure Connection
        public string HttpPort { get; set; }

        // Secure Connection
        public bool SslEnabled { get; set; }
        public string SslPort { get; set; }

        // Multi-tenancy
        public bool MultipleSitesEnabled { get; set; }

        // Has Credentials
        public bool NeedsCredentials { get; set; }

        // Authentication Method
        public AuthenticationType[] AuthenticationTypes { get; set; }

        // Server Version
        public ServerVersion Version { get; set; }

        //SiteSaml
        public SiteSamlAuthentication SiteSamlAuthentication { get; set; }
    }
}
