/*
 * Holds the signed-in user's profile and site details as plain settable string properties, each
 * null until assigned, with no validation or derived values.
 */
using Newtonsoft.Json;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Represents currently signed in user
    /// </summary>
    public class PortalUser {


        /// <summary>
        /// Parameterless, so the properties are filled in after construction.
        /// </summary>
        public PortalUser() {
        }

        public string Username {
            get;
            set;
        }

        public string Id {
            get;
            set;
        }

        public string DisplayName {
            get;
            set;
        }
        public string SitePrefix {
            get;
            set;
        }
        public string SiteNameSpace {
            get;
            set;
        }

        public string SiteDisplayName {
            get;
            set;
        }

        /// <summary>
        /// Stored exactly as given; this class neither checks nor builds it.
        /// </summary>
        public string AuthenticityToken {
            get;
            set;
        }

        public string UserImageUrl {
            get;
            set;
        }
    }
}
