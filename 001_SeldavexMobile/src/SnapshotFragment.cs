/*
 * Shows a saved snapshot image whose file path arrives in Arguments under ImageKey, loading it
 * into a zoomable WebView once the view exists. The fragment is retained across configuration
 * changes and treats the Home button as back.
 */
using Android.OS;
using Android.Views;
using Android.Webkit;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile
{
    public class SnapshotFragment : BaseFragment
    {
        public static readonly string ImageKey = "image";
        private WebView webView;
        private string filePath;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RetainInstance = true;
            HasOptionsMenu = true;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.comments_snapshot_fragment, container, false);
			return view;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
			base.OnViewCreated(view, savedInstanceState);
            // LoadImage needs webView, so it runs only after the lookup.
            webView = view.FindViewById<WebView>(Resource.Id.comments_snapshot_fragment_webview);
			LoadImage();
        }

		public override bool OnOptionsItemSelected(global::Android.Views.IMenuItem item)
		{
			var itemId = item.ItemId;

			if (itemId == global::Android.Resource.Id.Home)
			{
				((global::Android.App.Activity)Activity)?.OnBackPressed();
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		void LoadImage()
        {
            filePath = Arguments.GetString(ImageKey);
            // Without a path nothing is loaded and the WebView stays blank.
            if (filePath != null)
			{
				// An initial scale of 1 with overview mode and a wide viewport starts the page
				// zoomed out to fit its width.
				webView.SetInitialScale(1);
				webView.Settings.LoadWithOverviewMode = true;
				webView.Settings.UseWideViewPort = true;

				// Pinch zoom stays enabled while the on-screen zoom buttons are hidden.
				webView.Settings.BuiltInZoomControls = true;
				webView.Settings.DisplayZoomControls = false;
				webView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
				webView.ScrollbarFadingEnabled = false;


                webView.LoadUrl("file://" + filePath);
            }
        }
    }
}
