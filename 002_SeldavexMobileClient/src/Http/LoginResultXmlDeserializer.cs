namespace Seldavex.Mobile.Client.Http {
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    using Seldavex.Mobile.Core;

    /// <summary>
    /// Reads the XML reply of a SAML or Windows-integrated sign-in, one element per property: either
    /// the signed-in user,
    /// <code>
    /// &lt;loginResult&gt;
    ///   &lt;user&gt;
    ///     &lt;username&gt;ann&lt;/username&gt;&lt;id&gt;7&lt;/id&gt;&lt;displayName&gt;Ann Lee&lt;/displayName&gt;
    ///     &lt;sitePrefix&gt;/t/sales&lt;/sitePrefix&gt;&lt;siteNameSpace&gt;sales&lt;/siteNameSpace&gt;&lt;siteDisplayName&gt;Sales&lt;/siteDisplayName&gt;
    ///     &lt;userImageUrl&gt;http://host:8000/userimages/7&lt;/userImageUrl&gt;&lt;authenticityToken&gt;abc&lt;/authenticityToken&gt;
    ///   &lt;/user&gt;
    /// &lt;/loginResult&gt;
    /// </code>
    /// or the sites to choose from (the default site has an empty identifier):
    /// <code>
    /// &lt;loginResult&gt;
    ///   &lt;siteList&gt;
    ///     &lt;site&gt;&lt;identifier&gt;&lt;/identifier&gt;&lt;name&gt;Default&lt;/name&gt;&lt;/site&gt;
    ///     &lt;site&gt;&lt;identifier&gt;sales&lt;/identifier&gt;&lt;name&gt;Sales&lt;/name&gt;&lt;/site&gt;
    ///   &lt;/siteList&gt;
    /// &lt;/loginResult&gt;
    /// </code>
    /// A reply with neither is invalid. The default site's sitePrefix is empty.
    /// </summary>
    public static class LoginResultXmlDeserializer {
        public static LoginResult DeserializeLoginResult(Stream stream) {
            try {
                var root = SafeXDocument.Load(stream).Root;
                if (root == null || root.Name.LocalName != "loginResult") {
                    throw new InvalidObjectDataException("The sign-in reply has no loginResult element.");
                }

                var user = root.Element("user");
                if (user != null) {
                    return new LoginResult(new PortalUser {
                        Username = (string)user.Element("username"),
                        Id = (string)user.Element("id"),
                        DisplayName = (string)user.Element("displayName"),
                        SitePrefix = (string)user.Element("sitePrefix"),
                        SiteNameSpace = (string)user.Element("siteNameSpace"),
                        SiteDisplayName = (string)user.Element("siteDisplayName"),
                        UserImageUrl = (string)user.Element("userImageUrl"),
                        AuthenticityToken = (string)user.Element("authenticityToken")
                    });
                }

                var siteList = root.Element("siteList");
                if (siteList == null) {
                    throw new InvalidObjectDataException("The sign-in reply has neither a user nor a site list.");
                }
                return new LoginResult(siteList.Elements("site")
                    .Select(site => new Site((string)site.Element("identifier"), (string)site.Element("name"))).ToList());
            } catch (Exception ex) when (ex is XmlException || ex is ArgumentException) {
                throw new InvalidObjectDataException("The sign-in reply could not be read.", ex);
            }
        }
    }
}
