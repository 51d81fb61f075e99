/*
 * Sizes a ListView to the full height of its rows so it stops scrolling on its own.
 */
using System;
using Android.Widget;

namespace Seldavex.Mobile
{
    public class ListViewUtilities
    {
		public static bool ResizeHeightToNoScroll(ListView listView)
		{
			if (listView == null)
			{
				return false;
			}

			var listAdapter = listView.Adapter;
			if (listAdapter == null)
			{
				return false;
			}

			int itemCount = listAdapter.Count;
			int totalItemHeight = 0;
			for (var itemPosition = 0; itemPosition < itemCount; itemPosition++)
			{
				var listItem = listAdapter.GetView(itemPosition, null, listView);
				// Zero specs are UNSPECIFIED, so each row reports its natural height.
				listItem.Measure(0, 0);
				totalItemHeight += listItem.MeasuredHeight;
			}

			// Dividers sit only between rows: three 40px rows with a 2px divider give 120 + 2*2 =
			// 124, and an empty list gets 0.
			var totalDividerHeight = listView.DividerHeight * Math.Max(itemCount - 1, 0);
			var layoutParams = listView.LayoutParameters;
			layoutParams.Height = totalItemHeight + totalDividerHeight;
			listView.LayoutParameters = layoutParams;
			listView.RequestLayout();

			return true;
		}

    }
}
