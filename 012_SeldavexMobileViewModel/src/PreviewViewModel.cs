using System;
using System.Threading.Tasks;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Resources;
using Seldavex.Mobile.Core;

using static Seldavex.Mobile.Core.Logging.Logger;

namespace Seldavex.Mobile.ViewModel
{
    /// <summary>
    /// Holds the sheet shown in the preview and the collection used to swipe to neighbouring
    /// sheets.
    /// </summary>
    public sealed class PreviewViewModel : IPreviewViewModel
    {
        public PreviewViewModel(SheetItemCollection sheetItemCollection, int currentItemIndex, ISheetItem currentItem, InteractiveViewCapabilities  interactiveViewCapabilities, ICommandHandler<InteractCommand> interactCommandHandler = null, ICommandHandler<LoadOfflineCommand> loadOfflineCommandHandler = null)
        {
            if (sheetItemCollection == null) {
                throw new ArgumentNullException(nameof(sheetItemCollection));
            }
            if (currentItemIndex < 0) {
                throw new ArgumentOutOfRangeException(nameof(currentItemIndex));
            }
            if (currentItem == null) {
                throw new ArgumentNullException(nameof(currentItem));
            }
            SheetItemCollection = sheetItemCollection;
            CurrentItemIndex = currentItemIndex;
            CurrentItem = currentItem;
            if (interactiveViewCapabilities == null) {
                throw new ArgumentNullException(nameof(interactiveViewCapabilities));
            }
            InteractiveViewCapabilities = interactiveViewCapabilities;
            InteractCommandHandler = interactCommandHandler;
            LoadOfflineCommandHandler = loadOfflineCommandHandler;
        }
        
        /// <summary>
        /// Gets the collection that was used to navigate to this sheet instance.
        /// </summary>
        /// <value>The sheet item collection.</value>
        public SheetItemCollection SheetItemCollection
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the index of the current item copy.
        /// </summary>
        /// <value>The index of the current item copy.</value>
        public int CurrentItemIndex
        {
            get;
            private set;
        }

        /// <summary>
        /// Changes the current item.
        /// </summary>
        /// <param name="index">The index of the new current item.</param>
        public void ChangeCurrentItem(int index)
        {
            // An out-of-range index yields no item, so the current item and index stay unchanged
            // and no change event is raised.
            var newItem = this.SheetItemCollection.GetItem(index);
            if (newItem == null)
                return;
            
            CurrentItemIndex = index;
            CurrentItem = newItem;

            // Raised only after both index and item are updated, so handlers see a consistent
            // pair.
            SheetItemChanged?.Invoke(CurrentItemIndex, CurrentItem);
        }

        /// <summary>
        /// Gets the current item.
        /// </summary>
        /// <value>The current item.</value>
        public ISheetItem CurrentItem
        {
            get;
            private set;
        }

        /// <summary>
        /// Raised when the user swipes to another sheet item.
        /// </summary>
        public event Action<int, ISheetItem> SheetItemChanged;

        /// <summary>
        /// Marks the current sheet as recently viewed.
        /// </summary>
        /// <returns>A <see cref="System.Threading.Tasks.Task"/> for performing the operation.</returns>
        public async Task MarkCurrentItemAsRecentlyViewed(System.Threading.CancellationToken cancellationToken)
        {
            // Captured locally so a swipe during the await cannot change which item is reported in
            // the failure log.
            var currentItem = this.CurrentItem;
            if (currentItem != null)
            {
                try
                {
                    await this.SheetItemCollection.MarkAsRecentlyViewed(currentItem, cancellationToken);
                }
                catch (OperationCanceledException) { }
                catch (ClientException exception)
                {
                    LogMarkAsRecentFailure(exception, currentItem);
                }
                catch (Exception exception)
                {
                    LogMarkAsRecentFailure(exception, currentItem);
                    throw;
                }        
            }
        }

        /// <summary>
        /// Gets an object which describes the various capabilities for interacting with interactive views.
        /// </summary>
        public InteractiveViewCapabilities InteractiveViewCapabilities { get; private set; }

        /// <summary>
        /// Gets the <see cref="ICommandHandler{TCommand}"/> for handling <see cref="InteractCommand"/> commands.
        /// </summary>
        public ICommandHandler<InteractCommand> InteractCommandHandler { get; private set; }

        /// <summary>
        /// Gets the <see cref="ICommandHandler{TCommand}"/> for handling <see cref="LoadOfflineCommand"/> commands.
        /// </summary>
        public ICommandHandler<LoadOfflineCommand> LoadOfflineCommandHandler { get; private set; }

        private static void LogMarkAsRecentFailure(Exception exception, ISheetItem sheetItem)
        {
            Instance.Log(typeof(PreviewViewModel).FullName, LogLevel.Error, "MarkAsRecent", "Exception: {0}", exception);
        }
    }
}
