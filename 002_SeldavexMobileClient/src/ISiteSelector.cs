using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client.Http.VizPortal;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Selects a site from one or more provided.
    /// </summary>
    public interface ISiteSelector
    {
        /// <summary>
        /// Gets the specified site from the provided sites.
        /// </summary>
        /// <param name="sites">The list of sites to choose from or null.</param>
        /// <param name="cancellationToken"> The token used to cancel the request.</param>
        /// <returns>The AuthInputResult containing the site.</returns>
        Task<AuthInputResult<Site>> GetSite(IReadOnlyList<Site> sites, CancellationToken cancellationToken);
    }
}
