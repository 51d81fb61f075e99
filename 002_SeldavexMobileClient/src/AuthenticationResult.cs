/*
 * Holds the user, current site and available sites returned by sign-in, plus an authorization
 * object that is kept only in memory.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Seldavex.Mobile.Core;


namespace Seldavex.Mobile.Client
{
    public sealed class AuthenticationResult
    {
        public AuthenticationResult(AuthenticatedUser user, Site site, IReadOnlyList<Site> siteList, IAuthorization authorization)
        {
            this.User = user;
            this.Site = site;
            this.SiteList = siteList;
            this.Authorization = authorization;
        }

        /// <summary>
        /// Used by Json.NET when reading a saved result; Authorization is excluded from JSON, so
        /// results read this way have a null Authorization.
        /// </summary>
        [JsonConstructor]
        public AuthenticationResult(AuthenticatedUser user, Site site, IReadOnlyList<Site> siteList)
            : this(user, site, siteList, null)
        {
        }

        public AuthenticatedUser User { get; }

        public Site Site { get; }

        [JsonConverter(typeof(ConcreteListTypeConverter<Site>))]
        public IReadOnlyList<Site> SiteList { get; }

        [JsonIgnore]
        public IAuthorization Authorization { get; }
    }
}
