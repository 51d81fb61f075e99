/*
 * Requests older comments from the view model while the user scrolls upward and the first visible
 * row is within the threshold, remembering the row that triggered a request so further upward
 * scrolling above it does not repeat the request.
 */
using Android.Support.V7.Widget;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
    public class CommentsViewScrollListener : RecyclerView.OnScrollListener
    {
        const int InfiniteScrollThresholdIndex = 33;

        readonly CommentsViewModel viewModel;
        readonly LinearLayoutManager layoutManager;

        int? lastRowRequestingOldComments;

        public CommentsViewScrollListener(CommentsViewModel viewModel, LinearLayoutManager layoutManager)
        {
            this.viewModel = viewModel;
            this.layoutManager = layoutManager;
        }

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);

            if(dy >= 0)
            {
                // reset each time a new row is on screen
                lastRowRequestingOldComments = null;
                return;
            }
            var firstRow = layoutManager.FindFirstVisibleItemPosition();
            // Comparing with a null remembered row is false, so this only skips after a request
            // was made. Example: a request at row 30, then first row 25 returns here; first row 30
            // or higher clears the memory and may request again if no load is running.
            if(firstRow < lastRowRequestingOldComments)
            {
                return;
            }

            lastRowRequestingOldComments = null;
            if(viewModel.AreOlderCommentsAvailable && !viewModel.IsLoadingOldComments && firstRow <= InfiniteScrollThresholdIndex)
            {
                lastRowRequestingOldComments = firstRow;
                viewModel.BeginNonUserInitiatedLoadOldComments();
            }
        }
    }
}
