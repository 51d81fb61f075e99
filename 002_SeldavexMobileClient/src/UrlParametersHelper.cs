/*
 * Builds and edits view URL query parameters: a fixed base string extended by feature flags,
 * single parameters added only when their name is absent, and the toolbar setting switched from
 * top to no.
 */
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
    public static class UrlParametersHelper
    {
        const string ViewUrlParameters = ":embed=yes&:mobile=yes&:app=yes&:toolbar=top&:showVizHome=no";
        const string ShowToolbarParameter = ":toolbar=top";
        const string HideToolbarParameter = ":toolbar=no";
        const string IsAppParameter = ":app=yes";
        const string IsEmbeddedParameter = ":embed=yes";
        const string IsMobileParameter = ":mobile=yes";
        const string DontShowVizHomeParameter = ":showVizHome=no";
        const string DisableClientSideRendering = ":render=false";

        /// <summary>
        /// With both feature flags off, the result is the base string alone; otherwise extra
        /// parameters, then debug parameters, follow after '&amp;'.
        /// </summary>
        public static string ViewUrlQueryParameters {
            get {
                return ViewUrlParameters
                        + (string.IsNullOrEmpty(FeatureFlags.WebViewUrlParameters) ? string.Empty : "&" + FeatureFlags.WebViewUrlParameters)
                        + (FeatureFlags.WebViewDebugEnabled ? "&:jsdebug=true&:debugtools=true" : string.Empty);
            }

        }

        public static string InjectNoToolbarParameterIntoViewUrl(string url) {
            if (url == null) {
                return null;
            }

            // A URL with no toolbar parameter is returned unchanged rather than given one.
            if(url.Contains (ShowToolbarParameter) && !url.Contains (HideToolbarParameter)) {
                return url.Replace(ShowToolbarParameter, HideToolbarParameter);
            }

            return url;     
        }

        public static string InjectVizQueryParametersIntoViewUrl(string url) {

            url = InjectParameterIntoViewUrl(IsEmbeddedParameter, url);
            url = InjectParameterIntoViewUrl(IsMobileParameter, url);
            url = InjectParameterIntoViewUrl(IsAppParameter, url);
            url = InjectParameterIntoViewUrl(ShowToolbarParameter, url);
            url = InjectParameterIntoViewUrl(DontShowVizHomeParameter, url);

            return url;
        }
        
        public static string InjectParameterIntoViewUrl(string parameter, string url) {
            if (url == null || url.Equals(string.Empty)) {
                return url;
            }

            var parameterNameValue = parameter.Split(new char[]{ '=' });

            // Only the name is matched, e.g. ':toolbar' from ':toolbar=top', so any existing value
            // blocks insertion.
            if(url.Contains (parameterNameValue[0]))
            {
                // parameter is already set, no action needed
                return url;
            }

            // Appending as text keeps the parameter after the '/#/' route, where UriBuilder would
            // put the query before the '#'.
            if (url.Contains("/#/"))
            {
                if (!url.Contains("?"))
                {
                    url = url + "?" + parameter;
                }
                else
                {
                    url = url + "&" + parameter;
                }
            }
            else
            {
                var urlBuilder = new System.UriBuilder(url);
                // Query includes its leading '?', which is stripped before appending; '?a=1'
                // becomes 'a=1&:embed=yes'.
                if (urlBuilder.Query != null && urlBuilder.Query.Length > 1) {
                    urlBuilder.Query = urlBuilder.Query.Substring(1) + "&" + parameter;
                } else {
                    urlBuilder.Query = parameter;
                }
                url = urlBuilder.Uri.AbsoluteUri;
            }

            return url;
        }
        
        public static string ForceServerSideRendering(string url) {
            return InjectParameterIntoViewUrl(DisableClientSideRendering, url);
        }
    }
}
