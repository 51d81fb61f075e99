/*
 * Shows a dialog that lists the items of a SheetItemCollection in a RecyclerView, with the given
 * current item highlighted. The constructor builds the adapter and starts the first page fetch if
 * nothing is loaded yet. OnCreateView then builds the RecyclerView in code, without a layout
 * resource, and attaches the adapter. It also strips the title and dimming and anchors the window
 * at the top-right.
 */
using System;

using Android.OS;
using Android.Views;
using Android.Graphics;
using Android.Support.V7.Widget;

using Seldavex.Mobile.Domain;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
    public class SheetSelectorDialogFragment : BaseDialogFragment
    {
        private readonly SheetItemCollection collection;

        private RecyclerView recyclerView;
        private SheetSelectorRecyclerViewAdapter viewAdapter;

        /// <summary>
        /// Leaves the collection and adapter unset. Only the two-argument constructor supplies the
        /// data the list shows.
        /// </summary>
        public SheetSelectorDialogFragment()
        {
        }

        public SheetSelectorDialogFragment(SheetItemCollection collection, ISheetItem sheetItem)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }
            if (sheetItem == null)
            {
                throw new ArgumentNullException(nameof(sheetItem));
            }

            this.collection = collection;
            this.viewAdapter = new SheetSelectorRecyclerViewAdapter(this.collection, sheetItem);

            // Fetching starts here only when the collection is empty and reports more pages. A
            // collection that already holds items is shown as it is, and later pages come through
            // the adapter's loader row.
            if (this.collection.Count == 0 && this.collection.HasMorePages)
            {
                this.collection.FetchNextPage();
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Android requires RequestFeature to be called before the dialog's content is set,
            // which is why it runs before the view is created and returned.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            Dialog.Window.ClearFlags(WindowManagerFlags.DimBehind);

            InitRecyclerView(this.Context);
            SetDialogPosition();

            return this.recyclerView;
        }

        private void InitRecyclerView(global::Android.Content.Context context)
        {
            this.recyclerView = new RecyclerView(context);
            this.recyclerView.SetBackgroundColor(Color.White);
            this.recyclerView.LayoutParameters = new RecyclerView.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent,
                    ViewGroup.LayoutParams.MatchParent);
            this.recyclerView.ContentDescription = "viewCollectionViewSheetSelectorId";

            this.recyclerView.SetLayoutManager(new LinearLayoutManager(context));
            this.recyclerView.SetAdapter(this.viewAdapter);
        }

        private void SetDialogPosition()
        {
            // Right combined with Top pins the dialog window to the top-right corner instead of
            // centering it.
            Dialog.Window.SetGravity(GravityFlags.Right | GravityFlags.Top);
        }
    }
}
