namespace Seldavex.Mobile.Core
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reactive.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Seldavex.Mobile.Domain;

    /// <summary>
    /// Implementation of an IPersistentSheetItemStorage that leverages the ISheetItem JSON serialization that the Domain implements.
    /// </summary>
    public sealed class PersistentSheetItemStorage : IPersistentSheetItemStorage
    {
        #region Private fields

        /// <summary>
        /// Each read or write is tried up to this many times in total through the Retry extension,
        /// so a transient file failure does not surface at once.
        /// </summary>
        private const int MaxRetries = 3;
        private readonly IFile primarySheetItemsFile;
        private readonly IFolder childSheetItemsFolder;
        private readonly string childFilenameRoot;

        #endregion

        #region Constructor

        public PersistentSheetItemStorage(IFolder folder, string primaryFileName, string childFolderName, string childFilenameRoot)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            // Both the primary file and the child folder are created on demand here, so a fresh
            // install reads back null instead of failing on a missing path.
            this.primarySheetItemsFile = folder.GetFile(primaryFileName, CreateOption.IfNeeded);
            this.childSheetItemsFolder = folder.GetFolder(childFolderName, CreateOption.IfNeeded);
            this.childFilenameRoot = childFilenameRoot;
        }

        #endregion

        #region IPersistentSheetItemStorage Implementation

        /// <summary>
        /// Get a list of all persisted sheetItems.
        /// </summary>
        /// <param name="cancellationToken">
        /// Optional cancellation token. Specify default(CancellationToken) to disable cancellation.
        /// </param>
        /// <param name="childId">
        /// Internal identifier used to access a group of collections. Can be null.
        /// </param>
        /// <returns>
        /// A list of the persisted sheetItems.
        /// </returns>
        public async Task<IReadOnlyList<ISheetItem>> GetSheetItems(CancellationToken cancellationToken, string childId)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // FirstOrDefaultAsync turns the single-value observable back into a task, so the
            // caller gets null when the cache holds nothing usable.
            var result = await Observable
                .FromAsync(async () =>
                {
                    // A null childId selects the shared primary file; any other value maps to its
                    // own file in the child folder, e.g. root "items" and id "42" give "items_42".
                    var fileToRead = childId == null ? this.primarySheetItemsFile : this.childSheetItemsFolder.GetFile(string.Format("{0}_{1}", this.childFilenameRoot, childId), CreateOption.IfNeeded);

                    try
                    {
                        return await fileToRead.ReadObject<IReadOnlyList<ISheetItem>>(cancellationToken);
                    }
                    // Exceptions can occur if the cache file has not yet been written (FileNotFoundException),
                    // or if the file contents cannot be parsed (FormatException).
                    catch (Exception e)
                    {
                        // A missing or unparsable cache counts as an empty cache and yields null,
                        // and no retry is spent on it; any other failure is rethrown so Retry can
                        // try again.
                        if (e is FormatException || e is FileNotFoundException || e.IsDirectoryNotFoundException())
                        {
                            return null;
                        }
                        throw;
                    }
                })
                .Retry(cancellationToken, MaxRetries, TimeSpan.FromMilliseconds(100))
                .FirstOrDefaultAsync();
            return result;
        }

        /// <summary>
        /// Persist a collection of sheetItems.
        /// </summary>
        /// <param name="sheetItems">
        /// The collection of SheetItems to persist.
        /// </param>
        /// <param name="cancellationToken">
        /// Optional cancellation token. Specify default(CancellationToken) to disable cancellation.
        /// </param>
        /// <param name="childId">
        /// Internal identifier used to access a group of collections. Can be null.
        /// </param>
        /// <returns>
        /// An encapsulation of the asynchronous operation.
        /// </returns>
        public async Task SaveSheetItems(IReadOnlyList<ISheetItem> sheetItems, CancellationToken cancellationToken, string childId)
        {
            cancellationToken.ThrowIfCancellationRequested();

            await Observable
                .FromAsync(async () =>
                {
                    // The file is chosen with the same naming rule as in GetSheetItems, so a save
                    // and a later read with the same childId reach the same file.
                    var fileToWrite = childId == null ? this.primarySheetItemsFile :this.childSheetItemsFolder.GetFile(string.Format("{0}_{1}", this.childFilenameRoot, childId), CreateOption.IfNeeded);
                    await fileToWrite.WriteObject(sheetItems, cancellationToken);
                }).Retry(cancellationToken, MaxRetries)
                .FirstOrDefaultAsync();
        }

        #endregion
    }
}
