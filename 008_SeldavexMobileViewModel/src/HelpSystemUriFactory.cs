/*
 * Builds help-page URLs from a link kind. The kind is mapped to a page token, which is formatted
 * into a URL pattern together with the localized language code. Only the untrusted-certificate
 * link uses the pattern without a version parameter.
 */
using System.Collections.Generic;

using Seldavex.Mobile.Resources;

namespace Seldavex.Mobile.ViewModel {
    public class HelpSystemUriFactory {
        public enum HelpLink { MainHelp, UntrustedCertificate };

        private static string helpVersion = "current";

        // {0} = language, {1} = page, {2} = version
        private static string helpUriPattern = "http://www.help.example/{0}/app/{1}?edition=seldavex-mobile&lang={0}&version={2}";
        private static string certificateErrorHelpUriPattern = "http://www.help.example/{0}/app/{1}?edition=seldavex-mobile&lang={0}";

        // This dictionary pairs HelpLink enum values to the ending token of
        // the server-side help page.
        private static Dictionary<HelpLink, string> helpLinkToToken = new Dictionary<HelpLink, string>() {
            { HelpLink.MainHelp, "mobileipad1"},
            { HelpLink.UntrustedCertificate, "mobileipad2"}
        };

        public static string UriForHelpLink(HelpLink linkType) {
            // The indexer throws KeyNotFoundException for any enum value that has no entry in the
            // dictionary.
            var token = helpLinkToToken[linkType];
            if (HelpLink.UntrustedCertificate == linkType) {
                return string.Format(certificateErrorHelpUriPattern, Strings.HelpLinkUrlLanguage, token);                
            }
            return string.Format(helpUriPattern, Strings.HelpLinkUrlLanguage, token, helpVersion);
        }
    }
}
