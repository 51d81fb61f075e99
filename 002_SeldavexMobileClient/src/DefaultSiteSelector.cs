/*
 * Chooses a site without asking the user: the first site whose identifier is empty, otherwise the
 * first site in the list, or null when the list is empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
    public sealed class DefaultSiteSelector : ISiteSelector
    {
        public static readonly DefaultSiteSelector Instance = new DefaultSiteSelector();

        private DefaultSiteSelector()
        {
        }

        public Task<AuthInputResult<Site>> GetSite(IReadOnlyList<Site> sites, CancellationToken cancellationToken)
        {
            Site siteToReturn = null;
            if (sites.Count > 0)
            {
                siteToReturn = sites.FirstOrDefault(site => site.Identifier.Length == 0) ?? sites[0];
            }

            // The result carries CancellationToken.None, so the choice links no extra cancellation
            // source into the login that follows.
            return Task.FromResult(new AuthInputResult<Site>(siteToReturn, CancellationToken.None));
        }
    }
}
