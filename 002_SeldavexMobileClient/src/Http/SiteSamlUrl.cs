/*
 * Immutable pair of a SAML URL and a site identifier. The constructor throws ArgumentNullException
 * for either null argument, so both values are always set.
 */
namespace Seldavex.Mobile.Client.Http {
    using Seldavex.Mobile.Core;
    using System;

    public sealed class SiteSamlUrl {
        public string Url { get; private set; }
        public string SiteIdentifier { get; private set; }
        
        public SiteSamlUrl(string url, string siteIdentifier) {
            if (url == null) 
                throw new ArgumentNullException("url");
            if (siteIdentifier == null)
                throw new ArgumentNullException("siteIdentifier");

            Url = url;
            SiteIdentifier = siteIdentifier;
        }
    }
}
