/*
 * Holds a site's SAML sign-in details (the embedded-auth flag, auth settings, URL namespace, site
 * name and SiteLuid) and wraps them as a response's Result.
 */
using Newtonsoft.Json;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class SiteSamlLoginInfo
    {
        public bool EmbeddedAuth { get; }

        public string AuthSettings { get; }

        public string UrlNamespace { get; }

        public string SiteName { get; }

        public string SiteLuid { get; }

        public SiteSamlLoginInfo(bool embeddedAuth, string authSettings, string urlNamespace,
                                    string siteName, string siteLuid, Error[] errors = null)
        {
            // Errors are mapped by VizPortalErrorCodeMapper.MapError, so the exception thrown
            // depends on that mapper. A null mapping result lets construction continue.
            errors.ThrowIfPopulated(VizPortalErrorCodeMapper.MapError);
            this.EmbeddedAuth = embeddedAuth;
            this.AuthSettings = authSettings;
            this.UrlNamespace = urlNamespace;
            this.SiteName = siteName;
            this.SiteLuid = siteLuid;
        }
    }

    public sealed class SiteSamlLoginInfoResponse
    {
        public SiteSamlLoginInfo Result { get; }

        public SiteSamlLoginInfoResponse(SiteSamlLoginInfo result)
        {
            this.Result = result;
        }
    }
}
