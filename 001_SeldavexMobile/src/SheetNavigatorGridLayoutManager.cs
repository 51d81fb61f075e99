/*
 * Grid layout manager that rereads its column count from the grid_cell_columns integer resource on
 * every layout pass, so a configuration-specific value takes effect when children are next laid
 * out.
 */
using Android.Content;
using Android.Support.V7.Widget;

namespace Seldavex.Mobile
{
    public class SheetNavigatorGridLayoutManager : GridLayoutManager
    {
        Context context;

        public SheetNavigatorGridLayoutManager(Context context, int spanCount) : base(context, spanCount)
        {
            this.context = context;
        }

        public override void OnLayoutChildren(RecyclerView.Recycler recycler, RecyclerView.State state)
        {
            int spanCount = context.Resources.GetInteger(Resource.Integer.grid_cell_columns);
            SpanCount = spanCount;

            base.OnLayoutChildren(recycler, state);
        }
    }
}
