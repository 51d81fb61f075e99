/*
 * Binds one comment row's child views, finding each on first use and keeping it for later reads.
 * Setting CommentStatus chooses which one of time label, retry button and pending spinner is
 * visible, and ShouldShowSnapshotSpinner toggles the overlay above the snapshot thumbnail. The
 * thumbnail is shown with a default image, filled in from an image, or cleared and hidden. Async
 * work started for a binding should read CancellationToken first; ResetCancellation cancels that
 * token and issues a new one, so stale work can tell it no longer owns the row.
 */
using System;
using System.Threading;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Android.Support.V4.Graphics.Drawable;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;
using Seldavex.Mobile.BeigeWall;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Resources;
using Seldavex.Mobile.ViewModel;
using static Seldavex.Mobile.Core.Utilities;

namespace Seldavex.Mobile
{
    public class CommentViewHolder : CachingViewHolder
    {
        #region Views

        /// <summary>
        /// Backs CancellationToken and is replaced on every ResetCancellation, so a token read
        /// before a reset stays cancelled while later reads get the fresh one.
        /// </summary>
        CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        ViewGroup vizSnapshotThumbnailContainer;
        /// <summary>
        /// Each view property uses the same pattern: the first read looks the view up through
        /// FindCachedViewById and stores it in the backing field, and later reads return the stored
        /// view.
        /// </summary>
        public ViewGroup VizSnapshotThumbnailContainer => vizSnapshotThumbnailContainer ?? (vizSnapshotThumbnailContainer = FindCachedViewById<ViewGroup>(Resource.Id.comment_item_viz_snapshot_thumbnail_container));

        ImageView vizSnapshotThumbnailImage;
        public ImageView VizSnapshotThumbnailImage => vizSnapshotThumbnailImage ?? (vizSnapshotThumbnailImage = FindCachedViewById<ImageView>(Resource.Id.comment_item_viz_snapshot_thumbnail));

        ViewGroup vizSnapshotThumbnailOverlayWithProgressBar;
        public ViewGroup VizSnapshotThumbnailOverlayWithProgressBar => vizSnapshotThumbnailOverlayWithProgressBar ?? (vizSnapshotThumbnailOverlayWithProgressBar = FindCachedViewById<ViewGroup>(Resource.Id.comment_item_viz_snapshot_thumbnail_overlay));

        Button tapToRetryButton;
        public Button TapToRetryButton => tapToRetryButton ?? (tapToRetryButton = FindCachedViewById<Button>(Resource.Id.comment_item_tap_to_retry_button));

        TextView timeTextView;
        public TextView TimeTextView => timeTextView ?? (timeTextView = FindCachedViewById<TextView>(Resource.Id.comment_item_time));

        ProgressBar commentPendingProgressBar;
        public ProgressBar PendingCommentProgressBar => commentPendingProgressBar ?? (commentPendingProgressBar = FindCachedViewById<ProgressBar>(Resource.Id.comment_item_pending_progressbar));

        #endregion

        #region State

        public CancellationToken CancellationToken => cancellationTokenSource.Token;

        bool shouldShowSnapshotSpinner;

        public bool ShouldShowSnapshotSpinner
        {
            get => shouldShowSnapshotSpinner;

            set
            {
                // Only a real change touches the overlay; the field starts false, so assigning
                // false to a new holder leaves the overlay as the layout inflated it.
                if(shouldShowSnapshotSpinner != value)
                {
                    shouldShowSnapshotSpinner = value;
                    VizSnapshotThumbnailOverlayWithProgressBar.Visibility = (value) ? ViewStates.Visible : ViewStates.Gone;
                }
            }
        }

        CommentStatus commentStatus;

        public CommentStatus CommentStatus
        {
            get => commentStatus;

            set
            {
                // There is no equality check here, so assigning the same status again reapplies
                // the visibilities, which matters when a recycled row was left in another state.
                commentStatus = value;
                // Pending shows only the spinner, Failed only the retry button, Success only the
                // time; any other value leaves all three views unchanged.
                switch(commentStatus)
                {
                    case CommentStatus.Pending:
                        TimeTextView.Visibility = ViewStates.Gone;
                        TapToRetryButton.Visibility = ViewStates.Gone;
                        PendingCommentProgressBar.Visibility = ViewStates.Visible;
                        break;
                    case CommentStatus.Failed:
                        TimeTextView.Visibility = ViewStates.Gone;
                        TapToRetryButton.Visibility = ViewStates.Visible;
                        PendingCommentProgressBar.Visibility = ViewStates.Gone;
                        break;
                    case CommentStatus.Success:
                        TimeTextView.Visibility = ViewStates.Visible;
                        TapToRetryButton.Visibility = ViewStates.Gone;
                        PendingCommentProgressBar.Visibility = ViewStates.Gone;
                        break;
                }
            }
        }

        public Action<View.CreateContextMenuEventArgs> ContextMenuCreated { get; set; }
        #endregion

        #region Constructors

        public CommentViewHolder(View itemView) : base(itemView)
        {
            // The lambda reads ContextMenuCreated when the event fires, so the callback can be
            // assigned or replaced after construction; while it is null the event is ignored.
            itemView.ContextMenuCreated += (_, e) => ContextMenuCreated?.Invoke(e);
        }

        #endregion
        public void ResetCancellation()
        {
            // Cancel before swapping so work still holding the old token observes the
            // cancellation.
            cancellationTokenSource.Cancel();
            cancellationTokenSource = new CancellationTokenSource();
        }
        public void ShowVizSnapshotThumbnail()
        {
            VizSnapshotThumbnailContainer.Visibility = ViewStates.Visible;

            //refresh the default image
            VizSnapshotThumbnailImage.SetImageResource(Resource.Drawable.empty_viz);
        }

        public void HideVizSnapshotThumbnail()
        {
            //dispose of the thumbnail drawable before hiding the image
            VizSnapshotThumbnailImage.SetImageDrawable(null);
            VizSnapshotThumbnailContainer.Visibility = ViewStates.Gone;
        }

        public void UpdateVizSnapshotThumbnail(Domain.IImage image)
        {
            // A null image leaves whatever the view shows, such as the default image set by
            // ShowVizSnapshotThumbnail; a non-null image that is not an AndroidPicassoImage makes
            // the cast throw InvalidCastException.
            if(image != null)
            {
                ((AndroidPicassoImage)image).LoadIntoView(VizSnapshotThumbnailImage, null, null);
            }
        }
    }
}
