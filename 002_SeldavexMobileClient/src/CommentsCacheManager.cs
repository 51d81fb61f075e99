/*
 * Keeps static references to a comments cache root folder and to a viz snapshot subfolder inside
 * it. Initialize must run before either property is read. When no folder is passed, it uses a
 * "comments" folder under the temp folder. Reset deletes the root folder on disk and clears both
 * references under a lock, so Initialize is needed again afterwards.
 */
using System.IO;

using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
    public static class CommentsCacheManager
    {
        public static IFolder RootCacheFolder { get; private set; }
        public static IFolder VizSnapshotsFolder { get; private set; }

        private static readonly object lockObject = new object();
        private const string DefaultRootCacheFolderName = "comments";
        private const string VizSnapshotsFolderName = "vizSnapshots";

        public static void Initialize(IFolder rootCacheFolder = null)
        {
            RootCacheFolder = rootCacheFolder ?? FileSystem.TempFolder.GetFolder(DefaultRootCacheFolderName, CreateOption.IfNeeded);

            // The snapshot path nests under the current server id and site id, so each server and
            // site pair gets its own snapshot folder under the same root.
            var vizFolderRelativePath = Path.Combine(AppState.CurrentServerId, AppState.CurrentSiteId, VizSnapshotsFolderName);
            VizSnapshotsFolder = RootCacheFolder.GetFolder(vizFolderRelativePath, CreateOption.IfNeeded);
        }

        public static void Reset()
        {
            lock (lockObject)
            {
                RootCacheFolder?.DeleteFolder();
                RootCacheFolder = null;
                VizSnapshotsFolder = null;
            }
        }
    }
}
