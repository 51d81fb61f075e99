/*
 * Runs SAML sign-in inside a web view and reports the outcome to a SamlAuthenticationViewModel
 * taken from the hosting activity. OnCreateView stacks the web view, an error view and a progress
 * view in one FrameLayout. It builds a WebViewLoadHandler that switches between those views and a
 * SamlWebViewHandler that drives the web view. BeginSamlAuthenticationCommand gives the SAML
 * handler the view model's preauthentication URL and status lookup. The handler reports SAML
 * results through this fragment's callbacks and passes load events to the load handler, which
 * calls back here. While progress shows, a timer brings up the web view after ten seconds even if
 * loading is unfinished.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Seldavex.Mobile.Android.Utilities;
using Seldavex.Mobile.BeigeWall;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile.Android.SignIn
{
    public class SlimSamlAuthFragment : SupportWebViewFragment, WebViewLoadHandler.IWebViewLoadCallbacks, SamlWebViewHandler.ISamlWebViewCallbacks
    {
        // ViewModel / property change handling
        SamlAuthenticationViewModel authenticationViewModel;

        // Fragment handling
        ISlimSamlAuthFragmentContainer container;

        // Disposables
        IDisposable handleBeigeWallErrorActionDisposable;

        // Views and handlers
        View progressView;
        BeigeWallErrorView errorView;
        WebViewLoadHandler webViewLoadHandler;
        SamlWebViewHandler samlWebViewHandler;

        // Want at least this long before transitioning from progress to webview.
        readonly SerialDisposable hideProgressViewDisposable = new SerialDisposable();
        /// <summary>
        /// ShowProgressView assigns a new timer to the SerialDisposable, which disposes the
        /// previous one, so only the latest timer can fire; assigning null cancels it.
        /// </summary>
        readonly TimeSpan progressViewTimeout = TimeSpan.FromSeconds(10);

        #region Fragment Handling
 
        [Obsolete]
        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            OnAttachHelper(activity);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            OnAttachHelper(context);
        }

        /// <summary>
        /// Throws ArgumentException when the host does not implement
        /// ISlimSamlAuthFragmentContainer, so later code uses container without a null check.
        /// </summary>
        void OnAttachHelper(Context context)
        {
            container = context as ISlimSamlAuthFragmentContainer;
            if (container == null)
            {
                throw new ArgumentException(nameof(context));
            }
        }

        /// <summary>
        /// The base call comes before the WebView property is used. The child views are added as
        /// web view, then error view, then progress view, so the progress view sits on top; the
        /// load handler decides which one is visible. Progress is shown at once, before any load
        /// starts.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            authenticationViewModel = this.container.GetSamlAuthenticationViewModel();
            base.OnCreateView(inflater, container, savedInstanceState);

            var returnView = new FrameLayout(Activity)
            {
                LayoutParameters = new FrameLayout.LayoutParams(FrameLayout.LayoutParams.MatchParent, FrameLayout.LayoutParams.MatchParent)
            };

            // Loading SwirlyService
            progressView = inflater.Inflate(Resource.Layout.loader, container, false);
            progressView.SetBackgroundColor(Color.White);

            // Error / Retry 
            errorView = new BeigeWallErrorView(inflater, container, false);
            errorView.View.SetBackgroundColor(Color.White);
            // Only ReloadView actions are acted on. This subscription lives until OnDestroy, not
            // OnDestroyView.
            handleBeigeWallErrorActionDisposable = errorView.ActionButtonClicked
                .Subscribe((actionType) => HandleBeigeWallErrorAction(actionType));

            // Add views
            returnView.AddView(WebView);
            returnView.AddView(errorView.View);
            returnView.AddView(progressView);

            webViewLoadHandler = new WebViewLoadHandler(new WebViewContainer(WebView), errorView, progressView);
            webViewLoadHandler.SetWebViewLoadListener(this);

            samlWebViewHandler = new SamlWebViewHandler(WebView);

            ShowProgressView();

            return returnView;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Without a view model the container is reset; otherwise the SAML flow starts at once
            // and a SAML login is tracked.
            if (authenticationViewModel == null)
            {
                container.Reset();
            }
            else
            {
                BeginSamlAuthenticationCommand();

                Analytics.Instance.Track(Marker.LoginType, AnalyticsAttrKey.Type.ToString(), "SAML");
            }
        }

        /// <summary>
        /// The SAML handler is built around the web view, so it is disposed with the view; the
        /// timer and the error-view subscription last until OnDestroy.
        /// </summary>
        public override void OnDestroyView()
        {
            samlWebViewHandler.Dispose();
            base.OnDestroyView();
        }

        public override void OnDestroy()
        {
            hideProgressViewDisposable?.Dispose();
            handleBeigeWallErrorActionDisposable?.Dispose();
            base.OnDestroy();
        }

        /// <summary>
        /// Loading is stopped before the view model is told the sign-in was canceled. IsHandled
        /// stays false so default back handling continues.
        /// </summary>
        protected override void OnBackPressed(BackKeyPressedEventArgs args)
        {
            // First stop loading
            WebView.StopLoading();

            CancelSamlSignIn();
            args.IsHandled = false;
        }

        #endregion

        #region WebViewLoadHandler.IWebViewLoadCallbacks implementation

        public void OnWebViewLoadStarted(WebViewLoadNotification webViewLoadNotification)
        {
        }

        /// <summary>
        /// The pending timer is cancelled first. HTTP errors keep the flow going by showing the web
        /// view with its error page. Any other exception fails the sign-in with
        /// SamlConnectionFailed and is logged and tracked with its text and type name.
        /// </summary>
        public void OnWebViewLoadFailed(WebViewLoadNotification webViewLoadNotification)
        {
            hideProgressViewDisposable.Disposable = null; // show webview regardless of minimum time.

            // If it is a Http exception, then the error view is already displayed by WebViewLoadHandler. 
            if (webViewLoadNotification.WebViewException is HttpErrorException)
            {
                // Still show webview. It'll just display the error html loaded up.
                ShowWebView();
            }
            else
            {
                Log.Debug(
                    nameof(SlimSamlAuthFragment),
                    "Failing SAML login due to exception: {0}, Type: {1}", 
                    webViewLoadNotification.WebViewException.ToString(),
                    webViewLoadNotification.WebViewException.GetType().Name
                    );
                authenticationViewModel.SetException(new ClientException(ClientErrorCode.SamlConnectionFailed));

                var loadErrorMetaData = new System.Collections.Generic.Dictionary<string, string>();
                loadErrorMetaData.Add("Exception", webViewLoadNotification.WebViewException.ToString());
                loadErrorMetaData.Add("Type", webViewLoadNotification.WebViewException.GetType().Name);
                Analytics.Instance.Track(Marker.SamlWebViewLoadError, loadErrorMetaData);
            }
        }

        /// <summary>
        /// Returns an already completed task, since showing the web view needs no waiting.
        /// </summary>
        public Task OnWebViewLoadSucceeded(WebViewLoadNotification webViewLoadNotification)
        {
            ShowWebView();
            return Task.FromResult(0);
        }

        /// <summary>
        /// Reached from the error view's reload action; the progress timer is restarted before the
        /// current page reloads.
        /// </summary>
        void ReloadWebView()
        {
            // Trigger another load.
            ShowProgressView();
            WebView.Reload();
        }

        /// <summary>
        /// Arms a timer that calls ShowWebView on the main thread after progressViewTimeout, e.g. a
        /// page still loading after 10 seconds becomes visible anyway.
        /// </summary>
        void ShowProgressView()
        {
            webViewLoadHandler.ShowProgressView();

            hideProgressViewDisposable.Disposable =
                Observable.Timer(progressViewTimeout).ObserveOnMainThread().Subscribe(_ => ShowWebView());
        }

        void ShowWebView()
        {
            // Cancelling the timer here keeps a timer that fires later from calling ShowWebView a
            // second time for the same progress phase.
            hideProgressViewDisposable.Disposable = null; // no need for show webview again..
            webViewLoadHandler.ShowWebView();
        }

        #endregion

        #region SAML Sign In Handling

        void CancelSamlSignIn()
        {
            // Cancellation goes to the view model as an AuthenticationCanceledException through
            // its exception path.
            authenticationViewModel.SetException(new AuthenticationCanceledException());
        }

        /// <summary>
        /// Can updates the view model after it has already been set. Must be called on main thread.
        /// </summary>
        public void UpdateAuthenticationViewModel(SamlAuthenticationViewModel newViewModel)
        {
            authenticationViewModel = newViewModel;
            // Starts a fresh SAML flow on the existing web view with the new view model's URL and
            // status lookup.
            BeginSamlAuthenticationCommand();
        }

        void BeginSamlAuthenticationCommand()
        {
            // This fragment is passed as the SAML callbacks, so results reach OnSamlSuccess or
            // OnSamlFailure. The load handler's HandleWebViewLoadNotification receives the load
            // events.
            samlWebViewHandler.BeginSamlAuthenticationCommand(
                authenticationViewModel.PreauthenticationUrl,
                authenticationViewModel.SamlStatusForUrl,
                this,
                webViewLoadHandler.HandleWebViewLoadNotification);
        }

        // SamlWebView Handler Callbacks
        public void OnSamlSuccess(Uri uri)
        {
            // Completes sign-in with the URI reported by the SAML handler.
            authenticationViewModel.SetResult(uri);
        }

        public void OnSamlFailure(Exception exception)
        {
            Log.Error(this, "Saml Webview received Saml Failure redirect.");
            authenticationViewModel.SetException(exception);
        }

        void HandleBeigeWallErrorAction(BeigeWallErrorActionType actionType)
        {
            // Other error actions are ignored.
            if (actionType == BeigeWallErrorActionType.ReloadView)
            {
                ReloadWebView();
            }
        }

        #endregion
    }
}
