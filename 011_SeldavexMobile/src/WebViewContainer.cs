/*
 * Exposes a single WebView as an IHideableWebView, and only toggles its visibility.
 */
using System;
using Android.Webkit;

namespace Seldavex.Mobile
{
    public class WebViewContainer : IHideableWebView
    {
        private WebView webView;

        public WebViewContainer(WebView webView)
        {
            if (webView == null)
            {
                throw new ArgumentNullException(nameof(webView));
            }
            this.webView = webView;
        }

        public void Hide()
        {
            // Invisible keeps the view's layout space, so showing it again does not move other
            // views.
            webView.Visibility = global::Android.Views.ViewStates.Invisible;
        }

        public void Show()
        {

            webView.Visibility = global::Android.Views.ViewStates.Visible;
        }
    }
}
