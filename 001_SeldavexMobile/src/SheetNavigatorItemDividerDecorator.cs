/*
 * Draws a bottom divider and a right-edge divider over each visible RecyclerView child, skipping
 * the last child when its adapter view type is the sheet type.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V7.Widget;
using Android.Support.V4.Content;
using Android.Views;

namespace Seldavex.Mobile
{
    public class SheetNavigatorItemDividerDecorator : RecyclerView.ItemDecoration
    {
        /// <summary>
        /// Adapter view type value that marks a sheet item.
        /// </summary>
        private const int SHEET = 2;

        private Drawable horizontalDivider;

        private Drawable verticalDivider;

        public SheetNavigatorItemDividerDecorator(Context context) {
            horizontalDivider = ContextCompat.GetDrawable (context, Resource.Drawable.sheet_navigator_item_horizontal_divider);
            verticalDivider = ContextCompat.GetDrawable (context, Resource.Drawable.sheet_navigator_item_vertical_divider);
        }

        public override void OnDrawOver(Canvas canvas, RecyclerView parent, RecyclerView.State state) {
            int childCount = parent.ChildCount;
            for (int i = 0; i < childCount; i++)
            {
                // if the last item is a sheet we don't draw its dividers
                if (i + 1 == childCount && parent.GetAdapter().GetItemViewType(i) == SHEET) continue;
                // Dividers sit inside the child's bounds: with Bottom 200 and an intrinsic height
                // of 2, the horizontal divider spans 198 to 200; the vertical one covers the full
                // height at the right edge.
                View child = parent.GetChildAt(i);

			    // draw the bottom line
                horizontalDivider.SetBounds (child.Left, child.Bottom - horizontalDivider.IntrinsicHeight, child.Right, child.Bottom);
			    horizontalDivider.Draw (canvas);

			    // draw the vertical line
                verticalDivider.SetBounds (child.Right - verticalDivider.IntrinsicWidth, child.Top, child.Right, child.Bottom);
			    verticalDivider.Draw (canvas);
            }
        }

    }
}
