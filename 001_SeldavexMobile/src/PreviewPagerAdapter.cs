/*
 * Feeds the preview pager one fragment per sheet item. Each page gets an ImageViewModel factory
 * saved in ViewModelStore, and the resulting key is handed to the page fragment, which resolves it
 * in its own LoadViewModel.
 */
using System;
using Android.Support.V4.App;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
    public class PreviewPagerAdapter : FragmentStatePagerAdapter
    {
        private readonly SheetItemCollection sheetItemCollection;
        /// <summary>
        /// Last count reported to the pager; Count compares it to the live collection.
        /// </summary>
        private int count;
        private InteractiveViewCapabilities interactiveViewCapabilities;
        private ICommandHandler<InteractCommand> interactCommandHandler;
        private ICommandHandler<LoadOfflineCommand> offlineCommandHandler;

        public PreviewPagerAdapter(FragmentManager fragmentManager, SheetItemCollection sheetItemCollection, InteractiveViewCapabilities interactiveViewCapabilities,
                                   ICommandHandler<InteractCommand> interactCommandHandler, ICommandHandler<LoadOfflineCommand> offlineCommandHandler) : base(fragmentManager)
        {
            this.sheetItemCollection = sheetItemCollection;
            count = sheetItemCollection != null ? sheetItemCollection.Count : 0;
            this.interactiveViewCapabilities = interactiveViewCapabilities;
            this.interactCommandHandler = interactCommandHandler;
            this.offlineCommandHandler = offlineCommandHandler;
        }

        public override int Count
        {
            get
            {
                // If the collection has been changed, notify ourselves.
                if (sheetItemCollection != null)
                {
                    var currentCount = sheetItemCollection.Count;
                    if (currentCount != count)
                    {
                        count = currentCount;
                        // For example, growing from 3 to 4 items updates count to 4 and calls
                        // NotifyDataSetChanged so the pager asks for the new page.
                        NotifyDataSetChanged();
                    }
                }

                return count;
            }
        }

        public override global::Android.Support.V4.App.Fragment GetItem(int position)
        {
            var collection = sheetItemCollection;
            // Out-of-range positions or a missing collection yield null instead of throwing.
            if (collection == null || position < 0 || collection.Count <= position)
            {
                return null;
            }

            var viewModel = collection.GetItem(position);

            if (viewModel is Sheet)
            {
                var hasSiblingSheets = false;
                // A standalone sheet is shown from the whole collection with its own position as
                // the current index and no sibling sheets. The lambda builds a new ImageViewModel
                // each time the saved factory is invoked.
                return PreviewSheetFragment.Create(ViewModelStore.Save<Func<IImageViewModel>>(
                    () => new ImageViewModel(position, collection, position, viewModel, hasSiblingSheets, interactiveViewCapabilities, interactCommandHandler, offlineCommandHandler)));
            }

            if (viewModel is Workbook)
            {
                var workbook = (Workbook)viewModel;
                // A workbook is shown through its child sheets, starting at the first, with
                // sibling sheets available.
                var childCollection = collection.GetChildSheets(workbook);
                const int childCurrentIndex = 0;
                var hasSiblingSheets = true;
                return PreviewWorkbookFragment.Create(ViewModelStore.Save<Func<IImageViewModel>>(
                    () => new ImageViewModel(position, childCollection, childCurrentIndex, viewModel, hasSiblingSheets, interactiveViewCapabilities, interactCommandHandler, offlineCommandHandler)));
            }

            // Any item that is neither Sheet nor Workbook is rejected.
            throw new InvalidOperationException("Unrecognized ISheetItem.");
        }
    }
}
