using System;
using System.Reactive.Linq;

namespace Seldavex.Mobile
{
    /// <summary>
    /// A View composed of a CheckBox (the favorite status button) and a
    /// ProgressBar, stacked on top of one another.  When IsLoading is true,
    /// the CheckBox (favorite status button) is hidden, and the progress bar
    /// is shown until IsLoading is cleared.  While IsLoading is true, the
    /// instance is not clickable.
    /// </summary>
    public class FavoriteStatusView : global::Android.Widget.FrameLayout
    {
        private CenterableCheckBox favoriteCheckBox;
        private global::Android.Widget.ProgressBar progressBar;

        public FavoriteStatusView(global::Android.Content.Context context) : base(context)
        {
            Initialize(context);
        }

        public FavoriteStatusView(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public IObservable<bool> FavoriteButtonTapped { get; private set; }

        public bool IsFavorite
        {
            get => favoriteCheckBox.Checked;
            set
            {
                // Setting the status always ends the loading state, so callers that set IsLoading
                // before a request only need to set IsFavorite when it completes.
                favoriteCheckBox.Checked = value;
                // Reset to false once the new status has been set.
                Loading = false;
            }
        }

        public bool Loading
        {
            // Loading reports IsShown, which is also false while the view is not attached or an
            // ancestor is hidden.
            get => progressBar.IsShown;
            set
            {
                // Only one is shown at a time.
                favoriteCheckBox.Visibility = value ? global::Android.Views.ViewStates.Gone : global::Android.Views.ViewStates.Visible;
                progressBar.Visibility = value
                                  ? global::Android.Views.ViewStates.Visible
                                  : global::Android.Views.ViewStates.Gone;
            }
        }

        private void Initialize(global::Android.Content.Context context)
        {
            favoriteCheckBox = new CenterableCheckBox(context);
            progressBar = new global::Android.Widget.ProgressBar(context, null, global::Android.Resource.Attribute.ProgressBarStyleSmall);
            // Loading = false shows the check box and hides the spinner, so a new view starts
            // ready to be tapped.
            Loading = false;

            global::Android.Widget.FrameLayout.LayoutParams progressBarParams = new global::Android.Widget.FrameLayout.LayoutParams(
                global::Android.Views.ViewGroup.LayoutParams.WrapContent,
                global::Android.Views.ViewGroup.LayoutParams.WrapContent);
            progressBarParams.Gravity = global::Android.Views.GravityFlags.Center;


            global::Android.Widget.FrameLayout.LayoutParams favoriteCheckBoxParams = new global::Android.Widget.FrameLayout.LayoutParams(
                global::Android.Views.ViewGroup.LayoutParams.MatchParent,
                global::Android.Views.ViewGroup.LayoutParams.MatchParent);

            favoriteCheckBox.SetButtonDrawable(Resource.Drawable.favorite_button);
            favoriteCheckBox.SetBackgroundResource(global::Android.Resource.Color.Transparent);
            favoriteCheckBox.Gravity = global::Android.Views.GravityFlags.Center;
            favoriteCheckBox.ContentDescription = "buttonFavoriteId";
            // Raise an event each time the check box is clicked, and return the value of the check box.
            FavoriteButtonTapped = Observable.FromEventPattern(
                handler => favoriteCheckBox.Click += handler,
                handler => favoriteCheckBox.Click -= handler)
                .Select(_ => IsFavorite);
            // The check box is added first and the progress bar second, so the spinner is drawn on
            // top when both share the frame.
            AddView(favoriteCheckBox, favoriteCheckBoxParams);
            AddView(progressBar, progressBarParams);
        }
    }
}
