using System;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client.Http.VizPortal;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Resolves the SAML URI for a given user.
    /// </summary>
    public interface IServerSiteSamlUriResolver
    {
        /// <summary>
        /// For the specified username, determines the site ID of the containing site (could be the default site), and
        /// requests and returns the SAML URI for that site. The caller can then launch PerformSiteSamlLogin, or if the user's
        /// site is the default site, PerformSamlLogin, to perform the login.
        /// </summary>
        /// <param name="username">Username to resolve.</param>
        /// <param name="cancellationToken"> The token used to cancel the request.</param>
        /// <returns>Task resolving as a tuple of (site ID for the user, URI to prompt for user's credentials on the user's site).</returns>
        Task<Tuple<string, Uri>> GetSiteSamlSiteIdAndUri(string username, CancellationToken cancellationToken);
    }
}
