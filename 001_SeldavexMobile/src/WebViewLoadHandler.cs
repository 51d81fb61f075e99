/*
 * Turns web view load notifications into listener callbacks and switches among the web view, the
 * progress view and the error view. HandleWebViewLoadNotification dispatches on Kind. Started
 * records the main frame URL. Error is passed on only when the network is lost or the failing URL
 * is that main frame URL. Success is passed on only at 100 percent progress while no error view is
 * showing. Each Show method hides the other two views, while each Hide method touches only its own
 * view. The listener is optional; until SetWebViewLoadListener is called, notifications are
 * filtered but not delivered.
 */
using System;
using System.Threading.Tasks;

using Android.Views;
using Seldavex.Mobile.BeigeWall;

namespace Seldavex.Mobile
{
    public class WebViewLoadHandler
    {
        public interface IWebViewLoadCallbacks
        {
            void OnWebViewLoadStarted(WebViewLoadNotification webViewLoadNotification);

            void OnWebViewLoadFailed(WebViewLoadNotification webViewLoadNotification);

            Task OnWebViewLoadSucceeded(WebViewLoadNotification webViewLoadNotification);
        }

        private IWebViewLoadCallbacks webViewLoadListener;
        private IHideableWebView webView;
        private BeigeWallErrorView errorView;
        private View progressView;

        /// <summary>
        /// Holds the URL from the latest Started notification. A later Started replaces it.
        /// </summary>
        private string mainFrameUrl;

        public WebViewLoadHandler(IHideableWebView webView, BeigeWallErrorView errorView, View progressView)
        {
            if (webView == null)
            {
                throw new ArgumentNullException(nameof(webView));
            }
            if (errorView == null)
            {
                throw new ArgumentNullException(nameof(errorView));
            }
            if (progressView == null)
            {
                throw new ArgumentNullException(nameof(progressView));
            }

            this.webView = webView;
            this.errorView = errorView;
            this.progressView = progressView;
        }

        public void SetWebViewLoadListener (IWebViewLoadCallbacks listener)
        {
            this.webViewLoadListener = listener;
        }

        public async Task HandleWebViewLoadNotification(WebViewLoadNotification webViewLoadNotification)
        {
            switch(webViewLoadNotification.Kind)
            {
                case WebViewLoadNotificationKind.Started:
                    WebViewLoadStarted(webViewLoadNotification);
                    break;

                case WebViewLoadNotificationKind.Error:
                    WebViewLoadFailed(webViewLoadNotification);
                    break;

                case WebViewLoadNotificationKind.Success:
                    await WebViewLoadSucceeded(webViewLoadNotification);
                    break;
            }
        }

        private void WebViewLoadStarted(WebViewLoadNotification webViewLoadNotification)
        {
            this.mainFrameUrl = webViewLoadNotification.Uri.AbsoluteUri;
            this.webViewLoadListener?.OnWebViewLoadStarted(webViewLoadNotification);
        }

        private void WebViewLoadFailed(WebViewLoadNotification webViewLoadNotification)
        {
            var isNetworkUnavailable = false;
            var pageLoadException = webViewLoadNotification.WebViewException as PageLoadFailException;
            if (pageLoadException != null)
            {
                // Network loss is detected by a substring of the exception message. When it is
                // found, the failure is reported whatever its URL.
                isNetworkUnavailable = pageLoadException.Message.Contains("ERR_INTERNET_DISCONNECTED");
            }

            // && binds tighter than ||. A failure is reported only if the network is lost, or if
            // its Uri is non-null and equals mainFrameUrl. Failures for any other URL are dropped.
            if (isNetworkUnavailable || webViewLoadNotification.Uri != null && webViewLoadNotification.Uri.AbsoluteUri.Equals(this.mainFrameUrl))
            {
                this.webViewLoadListener?.OnWebViewLoadFailed(webViewLoadNotification);
            }
        }

        private async Task WebViewLoadSucceeded(WebViewLoadNotification webViewLoadNotification)
        {
            // Below 100 percent progress, or while the error view is visible, success is not
            // reported. This keeps a finished load from replacing a shown error.
            if (webViewLoadNotification.Progress == 100 && !errorView.IsVisible)
            {
                // A missing listener and a null Task from the listener are both skipped, so there
                // is nothing to await.
                var succeededTask = this.webViewLoadListener?.OnWebViewLoadSucceeded(webViewLoadNotification);
                if (succeededTask != null)
                {
                    await succeededTask;
                }
            }
        }

        public void ShowProgressView()
        {
            HideErrorView();
            HideWebView();

            this.progressView.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Invisible hides the view but keeps its layout space, unlike Gone.
        /// </summary>
        public void HideProgressView()
        {
            this.progressView.Visibility = ViewStates.Invisible;
        }

        public void ShowErrorView(WebViewException exception)
        {
            // The mapper turns the exception into the title, message, action type and action text
            // shown by the overload below.
            var webError = BeigeWallErrorMapper.FromWebViewException(exception);
            ShowErrorView(webError.Title, webError.Message, webError.ActionType, webError.ActionText);
        }

        public void ShowErrorView(string title, string message, BeigeWallErrorActionType actionType, string actionText)
        {
            HideProgressView();
            HideWebView();

            errorView.Title = title;
            errorView.Message = message;
            errorView.ActionType = actionType;
            errorView.ActionButtonText = actionText;
            errorView.Show();
        }

        public void HideErrorView()
        {
            this.errorView.Hide();
        }

        public void ShowWebView()
        {
            HideProgressView();
            HideErrorView();

            this.webView.Show();
        }

        public void HideWebView()
        {
            this.webView.Hide();
        }
    }
}
