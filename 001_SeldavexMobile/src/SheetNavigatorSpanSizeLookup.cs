/*
 * Grid span lookup for the sheet navigator. An item whose adapter view type is the data type spans
 * the per-row count read from an integer resource, and every other item spans one. For example,
 * with that resource set to 3, a data item takes 3 spans and any other item takes 1.
 */
using Android.Content;
using Android.Support.V7.Widget;

namespace Seldavex.Mobile
{
	public class SheetNavigatorSpanSizeLookup : GridLayoutManager.SpanSizeLookup
	{
		private RecyclerView.Adapter adapter;

		private Context context;

		public SheetNavigatorSpanSizeLookup(RecyclerView.Adapter adapter, Context context)
		{
			this.adapter = adapter;
			this.context = context;
		}

		public override int GetSpanSize(int position)
		{
			if (adapter.GetItemViewType(position) == SheetNavigatorRecyclerViewAdapter.DataViewType)
			{
				return context.Resources.GetInteger(Resource.Integer.SheetNavigatorGridItemsPerRow);
			}

			return 1;
		}
	}
}
