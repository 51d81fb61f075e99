/*
 * Fragment that shows a web view taken from InteractiveWebViewKeeper's cache instead of building a
 * new one for each view creation. OnCreateView fetches the cached view, extends its user agent
 * through WebViewUtils and returns its native view object. Pause and resume are forwarded to the
 * web view. The WebView property returns null once the fragment's view is destroyed, and OnDestroy
 * drops the reference and asks the keeper to discard its cache.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Seldavex.Mobile
{
	// The following sources arrived from some of this discussion:
	// https://stackoverflow.com/questions/18436112/rendering-white-screen-after-fragment-reinstates-with-webview

	public class SupportCachedInteractiveWebViewFragment : BaseFragment
	{
		private IInteractiveWebView webView;

		private bool isWebViewAvailable;

		public IInteractiveWebView WebView
		{
			get
			{
				if (!isWebViewAvailable)
				{
					return null;
				}

				return webView;
			}
		}

		public SupportCachedInteractiveWebViewFragment()
		{
			webView = null;
			isWebViewAvailable = false;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var cachedWebView = InteractiveWebViewKeeper.GetCachedWebView(Activity);

			webView = cachedWebView;

			webView.SetUserAgent(WebViewUtils.GetSeldavexUserAgentString(webView.GetUserAgent()));

			isWebViewAvailable = true;

			// The returned object is the cached view itself, so the same native view is reused
			// when the fragment's view is created again.
			return cachedWebView.GetWebViewObject();
		}

		public override void OnPause()
		{
			base.OnPause();

			webView.OnPause();
		}

		public override void OnResume()
		{
			base.OnResume();

			webView.OnResume();
		}

		public override void OnDestroyView()
		{
			// Only the public getter stops returning the view; the field is kept so OnDestroy can
			// still release it.
			isWebViewAvailable = false;

			base.OnDestroyView();
		}

		public override void OnDestroy()
		{
			if (webView != null)
			{
				webView = null;

				InteractiveWebViewKeeper.DiscardCachedWebViewIfNeeded();
			}

			base.OnDestroy();
		}
	}
}
