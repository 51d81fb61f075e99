/*
 * Hosts the preview screen: on first creation it takes the view-model store key from the launching
 * intent and places a retained PreviewFragment into the layout container.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.UI;

namespace Seldavex.Mobile
{
	using static Log;

    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class PreviewActivity : BaseActivity
	{
        protected override int LayoutResource => Resource.Layout.preview_activity;

        protected override bool AppDrawerEnabled => false;

        protected override bool ToolbarEnabled => true;

        protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

            // On recreation the fragment manager restores the retained fragment, so adding another
            // one here would duplicate it.
            if (savedInstanceState != null)
			{
				Info(this, "OnCreate savedInstanceState is not null, returning...");
				return;
			}

            var viewModelStoreKey = (string)Intent.Extras.GetString(IntentParams.ViewModelStoreKey);

            var fragment = PreviewFragment.Create(viewModelStoreKey);
			fragment.RetainInstance = true;
            // CommitAllowingStateLoss does not throw if the activity state has already been saved.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.preview_activity_fragment_layout, fragment)
				.CommitAllowingStateLoss();
		}
    }
}
