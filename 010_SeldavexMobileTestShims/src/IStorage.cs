/*
 * Declares queries over cached data keyed by server and site id: image file lists, favorites and
 * child sheets, each also offered for all sites as a dictionary, plus clearing cached images for
 * one site.
 */
using System;
using System.Collections.Generic;

namespace Seldavex.Mobile.Test.Shims
{
    public interface IStorage
    {
        List<String> ImageFiles(string serverId, string siteId);
        Dictionary<string, List<string>> ImageFilesAllSites();
        string Favorites(string serverId, string siteId);
        Dictionary<string, string> FavoritesAllSites();
        Dictionary<string, string> ChildSheets(string serverId, string siteId);
        Dictionary<string, Dictionary<string, string>> ChildSheetsAllSites();
        void ClearCacheImages(string serverId, string siteId);
    }
}
