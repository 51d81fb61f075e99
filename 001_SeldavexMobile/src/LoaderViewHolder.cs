/*
 * Wraps the loader layout; instances come only from the static factory, which inflates it without
 * attaching it to the parent.
 */
using Android.Support.V7.Widget;
using Android.Views;

namespace Seldavex.Mobile
{
    public class LoaderViewHolder : BaseViewHolder
    {  
        private LoaderViewHolder (View view) : base(view) {}

		public static LoaderViewHolder CreateLoaderViewHolder(ViewGroup parent)
		{
			var itemView = LayoutInflater.From (parent.Context).Inflate (Resource.Layout.loader, parent, false);
			return new LoaderViewHolder (itemView);
		}
    }
}
