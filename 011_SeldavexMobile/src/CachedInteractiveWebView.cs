/*
 * Wraps one Android WebView configured for JavaScript, wide viewport, pinch zoom without on-screen
 * buttons, and geolocation. InteractiveWebViewKeeper holds a single static instance so the same
 * WebView can move between layouts instead of being rebuilt. The JavaScript bridge is set up in
 * two steps: InitializeInternalJSApi, then AttachInternalJsApiInfrastructure. DetatchInternalJSApi
 * undoes the per-caller wiring. LoadUrl either asks the sheet command handler to switch the sheet
 * inside the loaded page or does a full navigation. The choice depends on an apiReady flag that
 * NotifySuccessfulLoad sets and that LoadUrl and NotifyError clear.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Seldavex.Mobile.Client.Http.VizPortal;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Core.InternalJSApi;
using Seldavex.Mobile.UI;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
    public class CachedInteractiveWebView : IInteractiveWebView
    {
        private WebView webView;
        /// <summary>
        /// Fixed at construction. When the instance comes from InteractiveWebViewKeeper, it equals
        /// SheetCommandHandlerFactory.CanUseCachedWebView() at the moment of creation.
        /// </summary>
        private bool useSwitchViz;
        /// <summary>
        /// True only between a NotifySuccessfulLoad call and the next LoadUrl or NotifyError call.
        /// </summary>
        private bool apiReady;
        private ISheetCommandHandler sheetCommandHandler;

        private InternalJSApi internalJSApi;
        private WebViewInternalJSApiMessagingInfrastructure internalJSApiMessagingInfrastructure;

        public CachedInteractiveWebView(global::Android.Support.V4.App.FragmentActivity activity, bool useSwitchViz)
        {
            // A null activity throws before any WebView is created, so the webView field is never
            // null afterwards.
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(global::Android.Support.V4.App.FragmentActivity));
            }

            this.useSwitchViz = useSwitchViz;
            webView = new WebView(activity);
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.UseWideViewPort = true;
            webView.Settings.LoadWithOverviewMode = true;
            // BuiltInZoomControls enables pinch zoom, and DisplayZoomControls set to false hides
            // the on-screen zoom buttons.
            webView.Settings.BuiltInZoomControls = true;
            webView.Settings.DisplayZoomControls = false;
            webView.SetInitialScale(1);
            webView.LayoutParameters = new FrameLayout.LayoutParams(
                ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.MatchParent);
            webView.Settings.SetGeolocationEnabled(true);
        }

        public void InitializeInternalJSApi(
            ISheetCommandReceiver commandReciever,
            Action<ViewingToolbarState> viewingToolbarUpdated)
        {
            // The API and its bridge object are created and registered only once per WebView.
            // Later calls only rewire the receiver and add another toolbar handler. Because the
            // handler is added with +=, each call should be matched by a DetatchInternalJSApi call
            // with the same delegate, or the handler runs more than once.
            if (internalJSApi == null)
            {
                internalJSApi = new InternalJSApi();
                internalJSApiMessagingInfrastructure = new WebViewInternalJSApiMessagingInfrastructure(internalJSApi);
                // Exposes the bridge to page JavaScript under the name "mobileApp". Android
                // applies this to pages loaded after registration.
                webView.AddJavascriptInterface(internalJSApiMessagingInfrastructure, "mobileApp");
            }

            internalJSApi.SetSheetCommandReciever(commandReciever);
            internalJSApi.ViewingToolbarUpdated += viewingToolbarUpdated;

            internalJSApiMessagingInfrastructure.SetCommandReciever(commandReciever);
        }

        // Assumes we already call InitializeInternalJSApi with the same parameters, and they need to be in the same
        // order
        public void AttachInternalJsApiInfrastructure()
        {
            // Requires a prior InitializeInternalJSApi call. Otherwise both fields are null and
            // this line throws a NullReferenceException.
            internalJSApi.Initialize();
            internalJSApiMessagingInfrastructure.SetupMessageForwarding();
            internalJSApi.RequestUpdatedViewingToolbar(true);
        }

        public void DetatchInternalJSApi(Action<ViewingToolbarState> viewingToolbarUpdated)
        {
            // Does nothing if the API was never initialized. The bridge stays registered on the
            // WebView; only the receiver and the toolbar handler are removed, so the cached view
            // can be attached again later.
            if (internalJSApi != null)
            {
                internalJSApi.ViewingToolbarUpdated -= viewingToolbarUpdated;
                internalJSApi.SetSheetCommandReciever(null);
                internalJSApiMessagingInfrastructure.SetCommandReciever(null);
            }
        }

        public void SetWebViewClient(WebViewClient webViewClient)
        {
            webView.SetWebViewClient(webViewClient);
        }

        public void SetWebChromeClient(WebChromeClient webChromeClient)
        {
            webView.SetWebChromeClient(webChromeClient);
        }

        public string Url
        {
            get { return webView.Url; }
        }

        public string OriginalUrl
        {
            get { return webView.OriginalUrl; }
        }

        public void ClearHistory()
        {
            webView.ClearHistory();
        }
        public bool CanGoBack()
        {
            return webView.CanGoBack();
        }

        public void GoBack()
        {
            webView.GoBack();
        }

        public WebBackForwardList CopyBackForwardList()
        {
            return webView.CopyBackForwardList();
        }

        public Task<string> EvaluateJavaScriptAsync(string command, CancellationTokenSource cancellationTokenSource)
        {
            return webView.EvaluateJavaScriptAsync(command, cancellationTokenSource);
        }

        public void AddToLayout(FrameLayout frameLayout)
        {
            // A view can have only one parent. The cached WebView may still be in a previous
            // layout, so it is removed from there first; otherwise AddView throws.
            if (webView.Parent != null)
            {
                ((ViewGroup)webView.Parent).RemoveView(webView);
            }
            frameLayout.AddView(webView);
        }

        public void RemoveFromLayout(FrameLayout frameLayout)
        {
            frameLayout.RemoveView(webView);
        }

        public void Hide()
        {
            webView.Visibility = ViewStates.Invisible;
        }

        public void Show()
        {
            webView.Visibility = ViewStates.Visible;
        }

        public void OnPause()
        {
            webView.OnPause();
        }

        public void OnResume()
        {
            webView.OnResume();
        }

        public string GetUserAgent()
        {
            return webView.Settings.UserAgentString;
        }

        public void SetUserAgent(string userAgent)
        {
            webView.Settings.UserAgentString = userAgent;
        }

        public void ZoomBy(float zoomFactor)
        {
            webView.ZoomBy(zoomFactor);
        }

        public bool ZoomOut()
        {
            return webView.ZoomOut();
        }

        public void Reload()
        {
            webView.Reload();
        }

        public void LoadUrl(string url)
        {
            // All three conditions must hold. For example, on the first LoadUrl after construction
            // apiReady is false, so the page is loaded in full. After NotifySuccessfulLoad, with a
            // handler set and useSwitchViz true, the sheet path parsed from the URL is switched in
            // place with no navigation.
            if (sheetCommandHandler != null && useSwitchViz && apiReady)
            {
                var parts = MetadataUrlHelper.ParseSheetPath(url);
                sheetCommandHandler.SwitchViz(parts);
            }
            else
            {
                webView.LoadUrl(url);
            }

            // Cleared in both branches, so a further LoadUrl does a full load unless
            // NotifySuccessfulLoad is called again in between.
            apiReady = false;
        }

        public void JSApiUndo()
        {
            // Does nothing until InitializeInternalJSApi has created the API. JSApiRedo behaves
            // the same way.
            internalJSApi?.Undo();
        }

        public void JSApiRedo()
        {
            internalJSApi?.Redo();
        }
        
        public void SetSheetCommandHandler(ISheetCommandHandler sheetCommandHandler)
        {
            this.sheetCommandHandler = sheetCommandHandler;
        }

        public void NotifySuccessfulLoad()
        {
            apiReady = true;
        }

        public void NotifyError()
        {
            apiReady = false;
        }

        public WebView GetWebViewObject()
        {
            return webView;
        }

        public InternalJSApi GetInternalJSApi()
        {
            // Returns null until InitializeInternalJSApi has run.
            return internalJSApi;
        }
    }

    /// <summary>
    /// Holds one process-wide instance. The activity argument matters only on the first call; later
    /// calls return the view built with that earlier activity.
    /// </summary>
    public static class InteractiveWebViewKeeper
    {
        private static CachedInteractiveWebView cachedWebView;

        public static CachedInteractiveWebView GetCachedWebView(global::Android.Support.V4.App.FragmentActivity activity)
        {
            if (cachedWebView == null)
            {
                // useSwitchViz is captured once here and does not follow later changes to the
                // support check.
                cachedWebView = new CachedInteractiveWebView(activity, IsCachedSupported());
            }

            return cachedWebView;
        }

        public static void DiscardCachedWebView()
        {
            if (cachedWebView != null)
            {
                // Resets ObservableWebViewClient's static cached flag so that its analytics stop
                // treating loads as cached-view loads. The WebView is then destroyed, and the
                // field is nulled so the next GetCachedWebView call builds a fresh one.
                ObservableWebViewClient.SetIsCached(false);
                cachedWebView.GetWebViewObject().Destroy();
                cachedWebView = null;
            }
        }

        public static void DiscardCachedWebViewIfNeeded()
        {
            // Discards the cached view only when the support check now fails. Otherwise the
            // existing instance is kept.
            if (!IsCachedSupported())
            {
                DiscardCachedWebView();
            }
        }

        private static bool IsCachedSupported()
        {
            return SheetCommandHandlerFactory.CanUseCachedWebView();
        }
    }
}
