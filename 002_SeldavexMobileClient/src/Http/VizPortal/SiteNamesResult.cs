/*
 * Models one page of site names. Each SiteName holds an id, a URL name and a display name, and
 * SiteNamesResult holds them with a total count and a more-items flag.
 */
using System.Collections.Generic;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class SiteName
    {
        readonly string id;
        readonly string urlName;
        readonly string name;

        public SiteName(string id, string urlName, string name)
        {
            this.id = id;
            this.urlName = urlName;
            this.name = name;
        }

        public string Id => id;
        public string UrlName => urlName;
        public string Name => name;
    }

    public sealed class SiteNamesResult
    {
        readonly int totalCount;
        readonly bool moreItems;
        private readonly SiteName[] siteNames;

        public SiteNamesResult(int totalCount, bool moreItems, SiteName[] siteNames, Error[] errors = null)
        {
            // Any server error throws a VizPortalException with code value 0 before the fields are
            // set; a null site array is stored and exposed as null.
            errors.ThrowIfPopulated();
            this.totalCount = totalCount;
            this.moreItems = moreItems;
            this.siteNames = siteNames;
        }

        public int TotalCount => totalCount;
        public bool MoreItems => moreItems;
        public IReadOnlyList<SiteName> SiteNames => siteNames;
    }
}
