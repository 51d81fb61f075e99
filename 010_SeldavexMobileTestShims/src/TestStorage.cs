/*
 * Exposes the storage layer's cache contents to tests: cached images, favorites and child sheets
 * for one server and site or across all sites. It can also clear cached images.
 */
using Seldavex.Mobile.Client;
using System;
using System.Collections.Generic;

namespace Seldavex.Mobile.Test.Shims
{
    public class TestStorage : IShim
    {
        /// <summary>
        /// Enumeration for the supported actions of the shim.
        /// </summary>
        public enum TestStorageActions {
            GetCacheImages,
            GetCacheFavorites,
            GetCacheChildSheets,
            GetCacheImagesAllSites,
            GetCacheFavoritesAllSites,
            GetCacheChildSheetsAllSites,
            ClearCacheImages
           }

        IStorage storage;

        /// <summary>
        /// Private, so instances always come through the IStorage constructor.
        /// </summary>
        TestStorage(){}

        public TestStorage(IStorage storage)
        {
            this.storage = storage;
        }

        public string Id
        {
            get { return "TestStorage"; }
        }

        public string Action(string message, Dictionary<string, string> args)
        {
            string serverId = null;
            string siteId = null;
            
            // Both ids are optional and are read before the action is parsed; when they are
            // missing, the storage methods receive null.
            if (args.ContainsKey("serverId")) { serverId = args["serverId"]; }
            if (args.ContainsKey("siteId")) { siteId = args["siteId"]; }

            // Parsing ignores case; an unknown name throws ArgumentException.
            var id = (TestStorageActions)Enum.Parse(typeof(TestStorageActions), message, true);
            switch (id)
            {
                case TestStorageActions.GetCacheImages:
                    var imagefiles = storage.ImageFiles(serverId, siteId);
                    // Results are serialized by their runtime type with
                    // DataContractJsonSerializer.
                    message = JsonSerializer.FileSerializer(imagefiles); 
                    break;
                case TestStorageActions.GetCacheImagesAllSites:                    
                    var imagefilesAllSites = storage.ImageFilesAllSites();
                    message = JsonSerializer.FileSerializer(imagefilesAllSites);
                    break;
                case TestStorageActions.GetCacheFavorites:
                    // Favorites already returns a string, which is used as the reply without
                    // serialization.
                    message = storage.Favorites(serverId, siteId);
                    break;
                case TestStorageActions.GetCacheFavoritesAllSites:                    
                    var favourites = storage.FavoritesAllSites();
                    message = JsonSerializer.FileSerializer(favourites);
                    break;
                case TestStorageActions.GetCacheChildSheets:
                    var childsheets = storage.ChildSheets(serverId, siteId);
                    message = JsonSerializer.FileSerializer(childsheets);
                    break;
                case TestStorageActions.GetCacheChildSheetsAllSites:
                    var childsheetsAllSites = storage.ChildSheetsAllSites();
                    message = JsonSerializer.FileSerializer(childsheetsAllSites);
                    break;
                case TestStorageActions.ClearCacheImages:
                    // Replies with the action name as received.
                    storage.ClearCacheImages(serverId, siteId);
                    break;
                default:
                    throw new ArgumentException("Invalid action received");
            }
            return message;
        }
   }
}
