using System.Collections.Generic;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Stores and retrieves information about sites.
    /// </summary>
    public interface ISavedSitesInfo
    {
        /// <summary>
        /// Saves info for the specified site.
        /// </summary>
        /// <param name="siteId">The site identifier.</param>
        /// <param name="data">The info dictionary.</param>
        void SaveSiteInfo(string siteId, IDictionary<string, string> data);

        /// <summary>
        /// Saves all site info.
        /// </summary>
        /// <param name="data">The info dictionary.</param>
        void SaveSitesInfo(IDictionary<string, IDictionary<string, string>> data);

        /// <summary>
        /// Clears the info for the given site identifier.
        /// </summary>
        /// <param name="siteId">The site identifier.</param>
        void ClearSiteInfo(string siteId);

        /// <summary>
        /// Clear all site info.
        /// </summary>
        void ClearSitesInfo();

        /// <summary>
        /// Determines whether this instance has saved site info for the specified site identifier.
        /// </summary>
        /// <param name="siteId">The site identifier.</param>
        /// <returns>true if site info exists, otherwise false.</returns>
        bool HasSavedSiteInfo(string siteId);

        /// <summary>
        /// Determines whether this instance has saved site info for sites.
        /// </summary>
        /// <returns>true if site info exists.</returns>
        bool HasSavedSitesInfo();

        /// <summary>
        /// Gets the saved site info specified for the site identifier.
        /// </summary>
        /// <param name="siteId">The site identifier.</param>
        /// <returns>The IDictionary of saved site info.</returns>
        IDictionary<string, string> GetSavedSiteInfo(string siteId);

        /// <summary>
        /// Gets the saved sites info.
        /// </summary>
        /// <returns>IDictionary containing the saved sites info.</returns>
        IDictionary<string, IDictionary<string, string>> GetSavedSitesInfo();

        /// <summary>
        /// Extracts UserId property from the given site's saved settings
        /// </summary>
        /// <param name="siteId">Identifies the site</param>
        /// <returns>The userid or null if unknown</returns>
        string ReadUserIdFromSavedSitesInfo(string siteId);

        /// <summary>
        /// Adds userid to site settings in saved sites info
        /// </summary>
        /// <param name="siteIdentifier">Identifies the site</param>
        /// <param name="userId">The user id value</param>
        void SaveUserIdToSavedSitesInfo(string siteIdentifier, string userId);
    }
}
