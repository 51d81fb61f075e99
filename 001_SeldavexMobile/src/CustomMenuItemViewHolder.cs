/*
 * Holds a menu row's caption text view and loading spinner, plus the cancellation source for the
 * initialization started when the row is bound.
 */
using System.Threading;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile
{
    public class CustomMenuItemViewHolder : RecyclerView.ViewHolder
    {
        CancellationTokenSource cancellationTokenSource;

        public TextView ItemNameTextView { get; }
        public ProgressBar LoadingSpinner { get; }

        /// <summary>
        /// Creates the source lazily, so a holder whose token was never read has nothing to cancel.
        /// </summary>
        public CancellationToken CancellationToken => (cancellationTokenSource ?? (cancellationTokenSource = new CancellationTokenSource())).Token;


        public CustomMenuItemViewHolder(View view)
            : base(view)
        {
            ItemNameTextView = view.FindViewById<TextView>(Resource.Id.custom_menu_item_name);
            LoadingSpinner = view.FindViewById<ProgressBar>(Resource.Id.custom_menu_item_progress);
        }

        public static CustomMenuItemViewHolder CreateItemViewHolder(ViewGroup parent)
        {
            var v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.custom_menu_item, parent, false);
            return new CustomMenuItemViewHolder(v);
        }

        public void ResetCancellation()
        {
            // Cancels tokens already handed out, then passes the source to Utilities.SafeDispose
            // by reference.
            cancellationTokenSource?.Cancel();
            Utilities.SafeDispose(ref cancellationTokenSource);
        }
    }
}
