/*
 * Shows a CustomMenuAdapter's items in a list inside an undimmed dialog pinned to the top right of
 * the window, and dismisses itself when the adapter raises ItemSelected after a click.
 */
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using System;

namespace Seldavex.Mobile
{
    public class CustomMenuDialogFragment : BaseDialogFragment
    {
        CustomMenuAdapter adapter;

        /// <summary>
        /// The parameterless constructor leaves adapter null, so the list is then shown with no
        /// adapter.
        /// </summary>
        public CustomMenuDialogFragment()
        {

        }
        public CustomMenuDialogFragment(CustomMenuAdapter adapter)
        {
            if (adapter == null)
            {
                throw new ArgumentException("adapter cannot be null");
            }
            adapter.ItemSelected += Dismiss;
            this.adapter = adapter;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ShowsDialog = true;

            var root = inflater.Inflate(Resource.Layout.custom_menu, container, false);
            var recyclerView = root.FindViewById<RecyclerView>(Resource.Id.custom_menu_recycler_view);
            recyclerView.SetAdapter(adapter);
            recyclerView.SetLayoutManager(new LinearLayoutManager(Context));

            // Window features must be requested before the dialog's content is added, which
            // happens after this method returns the view.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            Dialog.Window.ClearFlags(WindowManagerFlags.DimBehind);
            recyclerView.ContentDescription = "CustomOverflowMenu";

            Dialog.Window.SetGravity(GravityFlags.Top | GravityFlags.Right);

            return root;
        }

    }
}
