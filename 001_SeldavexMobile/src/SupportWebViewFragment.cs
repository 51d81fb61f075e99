using Android.OS;
using Android.Views;
using Android.Webkit;

namespace Seldavex.Mobile
{
	/// <summary>
	/// A fragment whose root view is a WebView of its own, built per view and destroyed with the
	/// fragment.
	/// </summary>
	public class SupportWebViewFragment : BaseFragment
	{
		private WebView webView;

		private bool isWebViewAvailable;

		/// <summary>
		/// Null between OnDestroyView and the next OnCreateView.
		/// </summary>
		public WebView WebView => isWebViewAvailable ? webView : null;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			webView?.Destroy();
			webView = new WebView(Activity);
			isWebViewAvailable = true;

			return webView;
		}

		public override void OnPause()
		{
			base.OnPause();

			webView?.OnPause();
		}

		public override void OnResume()
		{
			base.OnResume();

			webView?.OnResume();
		}

		public override void OnDestroyView()
		{
			isWebViewAvailable = false;

			base.OnDestroyView();
		}

		public override void OnDestroy()
		{
			if (webView != null)
			{
				webView.Destroy();
				webView = null;
			}

			base.OnDestroy();
		}
	}
}
