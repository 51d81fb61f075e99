namespace Seldavex.Mobile
{
    /// <summary>
    /// Strings that occur in multiple places actual code
    /// </summary>
    public static class StringConstants
    {
        public const string FirstRunKey = "appFirstRun";

        public const string CacheDirectoryName = "cache";
        public const string SheetImageCacheDirectoryName = "sheetimages";
        public const string SheetImageThumbnailCacheDirectoryName = "sheetimages-thumb";
        /// <summary>
        /// The background transfer queue uses this scheme to tell sheet image files apart. It
        /// shares its text with the sheet image cache directory name.
        /// </summary>
        public const string SheetImagesBackgroundScheme = "sheetimages"; // Used to identify files in the background transfer queue
        public const string FavoriteSheetItemsCacheDirectoryName = "favorites";
        public const string SheetOfflineVizCacheDirectoryName = "sheetvizzes";
        public const string SheetOfflineServerStaticAssetsDirectoryName = "serverstaticassets";

        // These string are used when serializing favorites
        public const string FavoritesFileName = "favorites";
        /// <summary>
        /// Existing favorites on disk are found by these names, so changing them loses them.
        /// </summary>
        public const string FavoritesChildFolderName = "childSheets"; // Do not change because this is persisted to the file system
        public const string FavoritesChildFilenameRoot = "favorites"; // Do not change because this is persisted to the file system
    }
}
