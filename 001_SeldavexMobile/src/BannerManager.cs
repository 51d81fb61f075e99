using Android.Support.Design.Widget;
using Android.Widget;
using Android.Views;
using Android.Support.V4.Content;
using Android.Support.V4.View;

namespace Seldavex.Mobile
{
    /// <summary>
    /// Convenience class to create snackbars (banners) with shared parameters.
    /// </summary>
    public class BannerManager
    {
        const int DefaultMaxNumOfLines = 5;
        const int SnackbarDurationInMs = 6500;
        readonly View coordinatorView;
        readonly int maxLines;

        /// <summary>
        /// Uses five lines of text unless another limit is given.
        /// </summary>
        public BannerManager (View coordinatorView) : this(coordinatorView, DefaultMaxNumOfLines)
        {}

        public BannerManager (View coordinatorView, int maxLines)
        {
            this.coordinatorView = coordinatorView;
            this.maxLines = maxLines;
        }

        /// <summary>
        /// Every banner goes through here, so each one gets the same line cap and the same content
        /// description.
        /// </summary>
        void CustomizeSnackbar (Snackbar snackbar)
        {
            //Set max number of lines for snack bar text
            var textView = snackbar.View.FindViewById<TextView>(Resource.Id.snackbar_text);
			// The text view is looked up by the support library's snackbar_text id; if that id
			// changes, textView is null and this line throws.
			textView.SetMaxLines (maxLines);
            textView.ContentDescription = "BannerTextView";
		}

        /// <summary>
        /// Creates a banner (Snackbar).  Used like a toast, which may be automatically hidden. 
        /// </summary>
        /// <param name="resId">Resource ID of string to display in the banner (Snackbar)</param>
        /// <param name="duration">Optional duration to show the banner.  Defaults to 6.5 seconds.</param>
        public Snackbar CreateBanner (int resId, int duration = SnackbarDurationInMs)
        {
            //Set duration for snack bar 
            Snackbar bar = Snackbar.Make(coordinatorView, resId, duration);
			CustomizeSnackbar (bar);
            return bar;
		}

        /// <summary>
        /// Creates a banner (Snackbar).  Used like a toast, which may be automatically hidden. 
        /// </summary>
        /// <param name="text">String to display in the banner (Snackbar)</param>
        /// <param name="duration">Optional duration to show the banner.  Defaults to 6.5 seconds.</param>
        public Snackbar CreateBanner(string text, int duration = SnackbarDurationInMs)
		{
            Snackbar bar = Snackbar.Make(coordinatorView, text, duration);
			CustomizeSnackbar (bar);
            return bar;
		}
	}
}
