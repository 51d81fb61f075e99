/*
 * Lets tests inspect the on-disk caches. Per-site queries take their paths from
 * SheetImageCacheHelper, while all-site queries scan the cache root for folders of a given name.
 * Missing folders or files give empty results or "None" instead of errors, and file lists are
 * sorted by name so results come out in a fixed order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Seldavex.Mobile.Test.Shims;

namespace Seldavex.Mobile.Test.Shim.Android
{
    /// <summary>
    /// Reads the sheet image and favorites caches in the layout SheetImageCacheHelper gives them;
    /// "all sites" answers are keyed by the site's folder under the cache root, e.g. "server/site".
    /// </summary>
    public class Storage : IStorage
    {
        readonly SheetImageCacheHelper cacheHelper;

        public Storage(SheetImageCacheHelper cacheHelper)
        {
            this.cacheHelper = cacheHelper;
        }

        public List<string> ImageFiles(string serverId, string siteId)
        {
            return FileNames(this.cacheHelper.GetSheetImageCachePath(serverId, siteId));
        }

        public Dictionary<string, List<string>> ImageFilesAllSites()
        {
            // Every folder named sheetimages anywhere under the root becomes one entry.
            return this.SiteFolders("sheetimages").ToDictionary(site => site.Key, site => FileNames(site.Value));
        }

        public string Favorites(string serverId, string siteId)
        {
            return ReadFavorites(this.cacheHelper.GetFavoriteSheetItemsCachePath(serverId, siteId));
        }

        public Dictionary<string, string> FavoritesAllSites()
        {
            return this.SiteFolders("favorites").ToDictionary(site => site.Key, site => ReadFavorites(site.Value));
        }

        public Dictionary<string, string> ChildSheets(string serverId, string siteId)
        {
            return ReadChildSheets(this.cacheHelper.GetFavoriteSheetItemsCachePath(serverId, siteId));
        }

        public Dictionary<string, Dictionary<string, string>> ChildSheetsAllSites()
        {
            return this.SiteFolders("favorites").ToDictionary(site => site.Key, site => ReadChildSheets(site.Value));
        }

        public void ClearCacheImages(string serverId, string siteId)
        {
            // Empties both the image and thumbnail folders; subfolders and the folders themselves
            // are left in place.
            foreach (var folder in new[] { this.cacheHelper.GetSheetImageCachePath(serverId, siteId), this.cacheHelper.GetSheetImageThumbnailCachePath(serverId, siteId) })
            {
                if (Directory.Exists(folder))
                {
                    foreach (var file in Directory.GetFiles(folder))
                    {
                        File.Delete(file);
                    }
                }
            }
        }

        /// <summary>
        /// The folders of this name under the cache root, keyed by the site folder that holds them.
        /// </summary>
        private Dictionary<string, string> SiteFolders(string name)
        {
            var root = this.cacheHelper.CacheRootPath;
            // A missing root gives no sites rather than an exception.
            if (!Directory.Exists(root))
            {
                return new Dictionary<string, string>();
            }
            // The key is the parent of the found folder, relative to the root and with forward
            // slashes, so root/server/site/favorites gives "server/site".
            return Directory.GetDirectories(root, name, SearchOption.AllDirectories)
                .ToDictionary(folder => Path.GetRelativePath(root, Path.GetDirectoryName(folder)).Replace('\\', '/'), folder => folder);
        }

        private static List<string> FileNames(string folder)
        {
            // Returns file names only, without folders, sorted with the default string comparer.
            return Directory.Exists(folder) ? Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(name => name).ToList() : new List<string>();
        }

        private static string ReadFavorites(string favoritesFolder)
        {
            var file = Path.Combine(favoritesFolder, "favorites");
            // "None" stands for a site without a favorites file.
            return File.Exists(file) ? File.ReadAllText(file) : "None";
        }

        private static Dictionary<string, string> ReadChildSheets(string favoritesFolder)
        {
            var folder = Path.Combine(favoritesFolder, "childSheets");
            // Keys drop everything up to the first underscore, so "3_sheet42" gives "sheet42"; a
            // name without an underscore stays whole because IndexOf returns -1.
            return FileNames(folder).ToDictionary(name => name.Substring(name.IndexOf('_') + 1), name => File.ReadAllText(Path.Combine(folder, name)));
        }
    }
}
