/*
 * Immutable login outcome, built from either a user or a site list. WithAuthorization and
 * SetSiteList return new copies through the private constructor instead of changing this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    // 
    // The result of attempting to login to a Seldavex Server instance.
    // 
    public sealed class LoginResult
    {
        public LoginResult(PortalUser user)
        {
            if (user == null)
                throw new ArgumentNullException(nameof(user));

            User = user;
        }

        /// <summary>
        /// SiteList is set and User stays null here; the user constructor is the reverse, and
        /// Authorization starts null in both.
        /// </summary>
        public LoginResult(IEnumerable<Site> sites)
        {
            if (sites == null)
                throw new System.ArgumentNullException(nameof(sites));

            SiteList = CreateListWithDefaultSiteAtTheTop(sites);
        }

        private LoginResult(LoginResult source, IAuthorization authorization, IReadOnlyList<Site> siteList = null)
        {
            User = source.User;
            // A null siteList keeps the source's list, which is how WithAuthorization preserves
            // the sites while SetSiteList replaces them.
            SiteList = siteList ?? source.SiteList;
            Authorization = authorization;
        }

        public LoginResult WithAuthorization(IAuthorization authorization)
        {
            if (authorization == null)
                throw new System.ArgumentNullException(nameof(authorization));

            return new LoginResult(this, authorization);
        }

        /// <summary>
        /// Moves the first site with an empty Identifier to the front; for identifiers A, B and an
        /// empty one, index 2 is found and the order becomes empty, A, B.
        /// </summary>
        private static List<Site> CreateListWithDefaultSiteAtTheTop(IEnumerable<Site> sites)
        {
            var siteCollection = sites.ToList();
            var defaultSiteIndex = siteCollection.FindIndex(site => site.Identifier.Length == 0);
            // FindIndex gives -1 when no such site exists and 0 when it is already first, and both
            // leave the order unchanged.
            if (defaultSiteIndex > 0)
            {
                var defaultSite = siteCollection[defaultSiteIndex];
                siteCollection.RemoveAt(defaultSiteIndex);
                siteCollection.Insert(0, defaultSite);
            }
            return siteCollection;
        }
        public LoginResult SetSiteList(IReadOnlyList<Site> sites)
        {
            if (sites == null)
                throw new System.ArgumentNullException(nameof(sites));

            // The given list is stored as is, without moving the default site to the top.
            return new LoginResult(this, this.Authorization, sites);
        }

        public IAuthorization Authorization { get; }

        public PortalUser User { get; }

        public IReadOnlyList<Site> SiteList { get; }
    }
}
