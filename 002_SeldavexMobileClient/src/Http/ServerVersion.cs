/*
 * Mutable bag of version data. It holds four System.Version values for the API, server API,
 * document and mobile API versions, and four strings for product version, external version, build
 * and publishing method. All of them stay null until assigned.
 */
namespace Seldavex.Mobile.Client.Http {
    using System;

    public sealed class ServerVersion {
        public Version ApiVersion {
            get;
            set;
        }

        public Version ServerApiVersion {
            get;
            set;
        }

        public Version DocumentVersion {
            get;
            set;
        }

        public Version MobileApiVersion {
            get;
            set;
        }

        public string ProductVersion {
            get;
            set;
        }

        public string ExternalVersion {
            get;
            set;
        }

        public string Build {
            get;
            set;
        }
        
        public string PublishingMethod {
            get;
            set;
        }
    }
}
