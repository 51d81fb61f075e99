/*
 * Shows an interactive sheet in a cached web view. The web view sits in a frame layout with a
 * progress view and an error view, and the fragment keeps either the Android options menu or a
 * custom overflow menu in step with the view model and with toolbar state pushed from the page's
 * internal JS API. The lifecycle order matters: OnAttach takes the hosting context as view model
 * provider and container, OnCreate fetches the view model and subscribes to its streams,
 * OnCreateView builds the layout and wires the web view clients, and OnStart marks the item as
 * recent before the first navigation. Load notifications from the web view client go through
 * WebViewLoadHandler and come back into the load callbacks here, which choose between a progress
 * timeout, the rendered view and the error view. Disposables, a cancellation source and an
 * analytics timer are shared across these paths and released in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Seldavex.Mobile.BeigeWall;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Core.InternalJSApi;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Resources;
using Seldavex.Mobile.UI;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
    /// <summary>
    /// Implements ISheetCommandReceiver and the load callbacks, so it is handed as this both to
    /// SheetCommandHandlerFactory in OnCreate and to the WebViewLoadHandler in OnCreateView.
    /// </summary>
    public class InteractiveFragment : SupportCachedInteractiveWebViewFragment, ISheetCommandReceiver,
        WebViewLoadHandler.IWebViewLoadCallbacks
    {
        /// <summary>
        /// Request code sent with the location permission request; OnRequestPermissionsResult
        /// forwards results to the chrome client only when this code comes back.
        /// </summary>
        private const int LocationPermissionRequestCode = 0;

        /// <summary>
        /// Collects subscriptions and cleanup actions made during view setup and data-view
        /// launches; disposed in OnDestroy, and as a CompositeDisposable it disposes at once
        /// anything added after that.
        /// </summary>
        private readonly CompositeDisposable disposable = new CompositeDisposable();
        /// <summary>
        /// Holds the view model subscriptions made in OnCreate; assigning a new value disposes the
        /// previous set.
        /// </summary>
        private readonly SerialDisposable viewModelSubscriptions = new SerialDisposable();
        /// <summary>
        /// Holds the one pending progress timeout; every assignment disposes the previous timer and
        /// assigning null cancels it without starting another, so at most one timer is live.
        /// </summary>
        private readonly SerialDisposable hideProgressViewDisposable = new SerialDisposable();
        /// <summary>
        /// How long the progress view may stay up before ShowWebView or ViewRendered is forced by a
        /// timer.
        /// </summary>
        private readonly TimeSpan progressViewTimeout = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Shared by the background recent-marking task, JavaScript evaluation and
        /// reauthentication; the null checks in MarkAsRecentAndNavigate and AuthenticationRequired
        /// skip work when it is null.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Set in OnCreate from the provider; OnCreateView and most callbacks read it without a
        /// null check.
        /// </summary>
        public IInteractiveViewModel ViewModel { get; private set; }
        private IInteractiveViewModelProvider viewModelProvider;
        private IInteractiveFragmentContainer container;
        private SheetSelectorDialogFragment dialogFragment;
        private CustomMenuDialogFragment customOverflowMenuFragment;
        private CustomMenuAdapter customMenuAdapter;

        private View progressView;
        private BeigeWallErrorView errorView;
        private WebViewLoadHandler webViewLoadHandler;
        /// <summary>
        /// Becomes true on the first non-null toolbar state from the JS API and enables the custom
        /// overflow menu item.
        /// </summary>
        private bool toolbarStateHasLoaded;
        /// <summary>
        /// Set by Reload and cleared by ShowWebView once the zoom nudge has been applied.
        /// </summary>
        private bool isReloading;
        /// <summary>
        /// Set by FinishAuthoring so the history is cleared on the next successful load rather than
        /// at once.
        /// </summary>
        private bool clearWebViewHistoryOnNextLoad;
        /// <summary>
        /// True until InitialNavigation loads ViewUrl once; later starts only report the view as
        /// rendered.
        /// </summary>
        private bool initialVizLoad = true;
        private PermissionEnabledWebChromeClient chromeClient;

        /// <summary>
        /// Latest toolbar state from the JS API; created empty in InitializeInternalJSApi when the
        /// native toolbar is shown, then replaced by each update.
        /// </summary>
        private ViewingToolbarState internalJSApiToolbarState;
        private FrameLayout interactiveViewLayout;

        /// <summary>
        /// Times WebViewLoadingRendered; started in InitializeWebView and on sibling sheet loads,
        /// stopped by toolbar updates, aborted in OnDestroy.
        /// </summary>
        private AnalyticsHandle webViewLoadingRenderedTimerHandle;

        /// <summary>
        /// Editing is offered only on a tablet with the authoring feature flag set.
        /// </summary>
        private bool AuthoringEnabledAndSupported => DeviceAttributes.IsTablet() && FeatureFlags.AuthoringEnabled;

        /// <summary>
        /// Both OnAttach overloads end here; the hosting context must implement both interfaces or
        /// attach throws ArgumentException, and OnCreate relies on viewModelProvider set here.
        /// </summary>
        private void OnAttachHelper(Context context)
        {
            viewModelProvider = context as IInteractiveViewModelProvider;
            if (viewModelProvider == null)
            {
                throw new ArgumentException("Must implement IInteractiveViewModelProvider");
            }

            container = context as IInteractiveFragmentContainer;
            if (container == null)
            {
                throw new ArgumentException("Must implement IInteractiveFragmentContainer");
            }
        }

        /// <summary>
        /// Activity-based overload; it runs the same helper as the Context overload, so a second
        /// call just reads the same context again.
        /// </summary>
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
        /// Needs ViewModel from OnCreate. Builds the frame, wires the load handler, clients and JS
        /// API, shows progress for the view URL, and prepares the sheet picker and overflow menu;
        /// the first page load comes later from OnStart.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Create a layout here that contains the WebView, progress UI, and error UI, and return it. We'll add
            // the WebView to it and add the error/progress UI to it after the WebView is created.
            interactiveViewLayout = new FrameLayout(Activity)
            {
                LayoutParameters = new FrameLayout.LayoutParams(FrameLayout.LayoutParams.MatchParent, FrameLayout.LayoutParams.MatchParent)
            };
            // Inflated without attaching because it is added to interactiveViewLayout below rather
            // than to the parent container.
            progressView = inflater.Inflate(Resource.Layout.loader, container, false);
            progressView.SetBackgroundColor(Color.White);
            errorView = new BeigeWallErrorView(inflater, container, false);
            errorView.View.SetBackgroundColor(Color.White);
            // The error view's action button goes to HandleBeigeWallErrorAction; the subscription
            // is disposed with the fragment.
            disposable.Add(errorView.ActionButtonClicked.Subscribe(actionType => { HandleBeigeWallErrorAction(actionType); }));

            // A FrameLayout draws later children on top, so the progress view covers the error
            // view, which covers the web view.
            WebView.AddToLayout(interactiveViewLayout);
            interactiveViewLayout.AddView(errorView.View);
            interactiveViewLayout.AddView(progressView);

            // The load handler gets all three views so it can switch which one is visible.
            webViewLoadHandler = new WebViewLoadHandler(WebView, errorView, progressView);
            webViewLoadHandler.SetWebViewLoadListener(this);

            InitializeWebView();
            InitializeInternalJSApi();

            // ShowProgressView acts only when the URL is the active view URL or the error view is
            // visible; otherwise nothing is shown here.
            ShowProgressView(ViewModel.ViewUrl);

            InitializeSheetSelectorFragment();
            if (ViewModel.ShouldShowNativeToolbar)
            {
                // The custom overflow menu exists only with the native toolbar; otherwise
                // customMenuAdapter and customOverflowMenuFragment stay null.
                InitializeCustomOverflowFragment();
            }

            // Lets the view model read the web view's current URL; cleared again in OnDestroyView.
            ViewModel.GetDisplayedUrl = GetCurrentUrl;

            return interactiveViewLayout;
        }

        /// <summary>
        /// Runs after OnAttach and before OnCreateView, so the view model is ready when the layout
        /// is built.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel = viewModelProvider.GetInteractiveViewModel();

            // Observed on the main thread because the handlers touch the title and options menu.
            viewModelSubscriptions.Disposable = new CompositeDisposable(
                ViewModel.SelectedSheetUpdated.ObserveOnMainThread().Subscribe(OnChildSheetSelected),
                ViewModel.CanEditSheetUpdated.ObserveOnMainThread().Subscribe(MarkSheetAsEditable),
                ViewModel.IsAuthoringUpdated.ObserveOnMainThread().Subscribe(OnAuthoringUpdated));

            // The handler is built around this fragment; InitializeInternalJSApi passes it to the
            // web view and OnDestroy clears it.
            ViewModel.CommandHandler = SheetCommandHandlerFactory.CreateSheetCommandHandler(this);

            // Turns on OnCreateOptionsMenu for this fragment.
            HasOptionsMenu = true;
        }

        /// <summary>
        /// Rebuilt each time InvalidateOptionsMenu runs after edit, authoring or toolbar updates.
        /// While authoring only the authoring menu is inflated; otherwise the menu depends on
        /// whether the native viewing toolbar can be used.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            if (ViewModel.IsAuthoring)
            {
                inflater.Inflate(Resource.Menu.authoring_menu, menu);
            }
            else
            {
                inflater.Inflate(ViewModel.Capabilities.CanUseNativeViewingToolbar ?
                    Resource.Menu.interactive_native_toolbar_menu :
                    Resource.Menu.interactive_menu, menu);

                // Shared: Sheet Select
                var item = menu.FindItem(Resource.Id.action_sheets);
                // dialogFragment is created only when sibling sheets exist, and this item is
                // enabled under the same condition.
                item.SetEnabled(ViewModel.HasSiblingSheets);

                // Shared: Edit
                var editItem = menu.FindItem(Resource.Id.action_edit);

                // With the native toolbar, overflow entries and undo/redo follow the JS API
                // toolbar state, which is reapplied on each rebuild.
                if (ViewModel.ShouldShowNativeToolbar)
                {
                    ApplyToolbarStateToCustomOverflowMenu();

                    editItem?.SetVisible(ViewModel.CanEditSheet && AuthoringEnabledAndSupported);
                    item = menu.FindItem(Resource.Id.action_undo);
                    item?.SetEnabled(internalJSApiToolbarState.CanUndo);
                    item = menu.FindItem(Resource.Id.action_redo);
                    item?.SetEnabled(internalJSApiToolbarState.CanRedo);

                    // Mock comment data enabled for debugging, when enabled always enable the custom menu
                    // button regardless of loading state.
                    var isCommentingMockDataEnabled = FeatureFlags.IsCommentingMockDataEnabled &&
                        !ViewModel.DisplaysGallery;

                    // Custom menu
                    item = menu.FindItem(Resource.Id.action_custom_overflow_menu);
                    // Enabled once toolbar state has arrived, or right away when mock commenting
                    // data is on for a non-gallery view.
                    item?.SetEnabled(toolbarStateHasLoaded || isCommentingMockDataEnabled);
                }
                else
                {
                    // Without the native toolbar, edit is shown whenever authoring is supported
                    // but enabled only when the sheet can be edited.
                    editItem.SetEnabled(ViewModel.CanEditSheet && AuthoringEnabledAndSupported);
                    editItem.SetVisible(AuthoringEnabledAndSupported);
                }

                // Comments stay hidden for deep-linking view models even when commenting is
                // allowed; ApplyToolbarStateToCustomOverflowMenu uses the same rule.
                if (AppState.Settings.IsCommentingAllowed() &&
                    !(ViewModel is DeepLinkingInteractiveViewModel))
                {
                    menu.FindItem(Resource.Id.action_comments)?.SetVisible(true);
                }
                else
                {
                    menu.FindItem(Resource.Id.action_comments)?.SetVisible(false);
                }
            }
        }

        /// <summary>
        /// Each start, including a return from the background, marks the item as recent and then
        /// navigates.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            MarkAsRecentAndNavigate();
        }

        /// <summary>
        /// Runs on the thread pool; after the view model call it moves to the UI thread for
        /// InitialNavigation, and only if the fragment is not destroyed.
        /// </summary>
        private void MarkAsRecentAndNavigate()
        {
            Task.Run(async () =>
            {
                if (ViewModel != null && cancellationTokenSource != null)
                {
                    await ViewModel.MarkSelectedItemAsRecentlyViewed(cancellationTokenSource.Token);
                    if (!IsDestroyed)
                    {
                        Activity?.RunOnUiThread(() =>
                        {
                            InitialNavigation();
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Clears the static deep-linking flag each time the fragment resumes.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            // reset deeplinking flag
            LoadUriController.IsDeepLinkingInProgress = false;
        }

        /// <summary>
        /// Home leaves authoring instead of closing the activity while authoring; unhandled ids
        /// fall through to the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    if (ViewModel.IsAuthoring)
                    {
                        ViewModel.FinishAuthoring();
                    }
                    else
                    {
                        Activity.Finish();
                    }
                    return true;

                case Resource.Id.action_refresh:
                    Reload();
                    return true;

                case Resource.Id.action_edit:
                    EditSheet();
                    return true;

                case Resource.Id.action_sheets:
                    // Shows the sibling sheet picker built in InitializeSheetSelectorFragment.
                    dialogFragment.Show(FragmentManager, "DialogFragment");
                    return true;

                case Resource.Id.action_custom_overflow_menu:
                    // Null when the native toolbar is not shown.
                    customOverflowMenuFragment?.Show(FragmentManager, "CustomMenu");
                    return true;

                case Resource.Id.action_comments:
                    container.OnCommentsOptionSelected();
                    return true;

                case Resource.Id.action_undo:
                    // Undo and redo go straight to the page through the JS API.
                    WebView.JSApiUndo();
                    return true;

                case Resource.Id.action_redo:
                    WebView.JSApiRedo();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Unhooks each client, handler and callback this fragment attached to the web view, then
        /// removes it from the layout built in OnCreateView.
        /// </summary>
        public override void OnDestroyView()
        {
            WebView?.SetWebViewClient(null);
            WebView?.SetWebChromeClient(null);
            WebView?.SetSheetCommandHandler(null);
            WebView?.DetatchInternalJSApi(OnViewingToolbarUpdatedFromInternalJSApi);
            if (WebView != null && interactiveViewLayout != null)
            {
                WebView.RemoveFromLayout(interactiveViewLayout);
            }
            // Pairs with the assignment in OnCreateView.
            ViewModel.GetDisplayedUrl = null;
            base.OnDestroyView();
        }

        /// <summary>
        /// Releases the token source, command handler, all subscriptions and the pending timer,
        /// then aborts the analytics timer before disposing it.
        /// </summary>
        public override void OnDestroy()
        {
            Utilities.SafeDispose(ref cancellationTokenSource);
            if (ViewModel != null)
            {
                ViewModel.CommandHandler = null;
            }
            disposable.Dispose();
            viewModelSubscriptions.Dispose();
            hideProgressViewDisposable.Dispose();
            webViewLoadingRenderedTimerHandle?.AbortTimer(true);
            webViewLoadingRenderedTimerHandle?.Dispose();

            base.OnDestroy();
        }

        /// <summary>
        /// With no sibling sheets nothing is created and dialogFragment stays null.
        /// </summary>
        public void InitializeSheetSelectorFragment()
        {
            if (ViewModel.HasSiblingSheets)
            {
                dialogFragment = new SheetSelectorDialogFragment(ViewModel.SiblingSheets, ViewModel.CurrentSheet);
            }
        }

        public void InitializeCustomOverflowFragment()
        {
            // Each entry has the menu id used by ApplyToolbarStateToCustomOverflowMenu, a label,
            // an identifier string and a callback. JS API delegates are read here, after
            // InitializeInternalJSApi has run. Pause and Resume both call ToggleDataUpdates; which
            // one is enabled depends on IsDataPaused.
            var options = new List<CustomMenuItem>();

            // Favorites
            options.Add(new CustomFavoriteMenuItem(ViewModel));

            // Edit
            options.Add(new CustomMenuItem(
                Resource.Id.action_edit,
                Activity.GetString(Resource.String.menu_edit),
                "buttonEditSheetViewerNavigationBarId",
                true,
                EditSheet));

            // Share
            options.Add(new CustomMenuItem(
                Resource.Id.action_share,
                Activity.GetString(Resource.String.menu_share),
                "buttonShareSheetViewerNavigationBarId",
                true,
                WebView.GetInternalJSApi().ShowShareDialog));

            // Comments
            options.Add(new CustomMenuItem(
                Resource.Id.action_comments,
                Activity.GetString(Resource.String.menu_comments),
                "buttonCommentSheetViewerNavigationBarId",
                true,
                container.OnCommentsOptionSelected));

            // Custom Views
            options.Add(new CustomMenuItem(
                Resource.Id.action_custom_views,
                Activity.GetString(Resource.String.menu_custom_views),
                "buttonCustomViewsSheetViewerNavigationBarId",
                true,
                WebView.GetInternalJSApi().ShowCustomViewsDialog));

            // Data Alert
            options.Add(new CustomMenuItem(
                Resource.Id.action_data_alert,
                Activity.GetString(Resource.String.menu_data_alert),
                "buttonDataAlertSheetViewerNavigationBarId",
                true,
                WebView.GetInternalJSApi().ShowDataAlertDialog));

            // Refresh
            options.Add(new CustomMenuItem(
                Resource.Id.action_refresh,
                Activity.GetString(Resource.String.menu_reload_view),
                "buttonRefreshSheetViewerNavigationBarId",
                true,
                Reload));

            // Refresh Data
            options.Add(new CustomMenuItem(
                Resource.Id.action_refresh_data,
                Activity.GetString(Resource.String.menu_refresh_data),
                "buttonRefreshDataSheetViewerNavigationBarId",
                true,
                WebView.GetInternalJSApi().RefreshData));

            // Pause Data Updates
            options.Add(new CustomMenuItem(
                Resource.Id.action_pause_data_updates,
                Activity.GetString(Resource.String.menu_pause_data_updates),
                "buttonPauseDataUpdatesSheetViewerNavigationBarId",
                true,
                WebView.GetInternalJSApi().ToggleDataUpdates));

            // Resume Data Updates
            options.Add(new CustomMenuItem(
                Resource.Id.action_resume_data_updates,
                Activity.GetString(Resource.String.menu_resume_data_updates),
                "buttonResumeDataUpdatesSheetViewerNavigationBarId",
                true,
                WebView.GetInternalJSApi().ToggleDataUpdates));

            // Subscribe
            options.Add(new CustomMenuItem(
                Resource.Id.action_subscribe,
                Activity.GetString(Resource.String.menu_subscribe),
                "buttonSubscribeSheetViewerNavigationBarId",
                true,
                WebView.GetInternalJSApi().ShowSubscribeDialog));

            // Download
            options.Add(new CustomMenuItem(
                Resource.Id.action_download,
                Activity.GetString(Resource.String.menu_download),
                "buttonDownloadSheetViewerNavigationBarId",
                true,
                WebView.GetInternalJSApi().ShowDownloadDialog));

            // Performance Recorder
            options.Add(new CustomMenuItem(
                Resource.Id.action_performance,
                Activity.GetString(Resource.String.menu_performance),
                "buttonPerformanceSheetViewerNavigationBarId",
                true,
                WebView.GetInternalJSApi().ShowPerformanceDialog));

            customMenuAdapter = new CustomMenuAdapter(options);
            // Enabled states are set before the dialog is built, so its first display matches the
            // current toolbar state.
            ApplyToolbarStateToCustomOverflowMenu();
            customOverflowMenuFragment = new CustomMenuDialogFragment(customMenuAdapter);
        }

        /// <summary>
        /// Runs at build time and on every options menu rebuild, so the overflow entries follow the
        /// latest toolbar state.
        /// </summary>
        private void ApplyToolbarStateToCustomOverflowMenu()
        {
            // Example: CanShowDownload true with DisableDataDownload true gives false, so the
            // download entry stays disabled.
            bool canShowDownload = internalJSApiToolbarState.CanShowDownload && !FeatureFlags.DisableDataDownload;

            customMenuAdapter.SetEnabled(Resource.Id.action_edit, ViewModel.CanEditSheet && AuthoringEnabledAndSupported);
            customMenuAdapter.SetEnabled(Resource.Id.action_share, internalJSApiToolbarState.CanShowShare);
            customMenuAdapter.SetEnabled(Resource.Id.action_comments, AppState.Settings.IsCommentingAllowed() &&
                !(ViewModel is DeepLinkingInteractiveViewModel));
            customMenuAdapter.SetEnabled(Resource.Id.action_custom_views, internalJSApiToolbarState.CanShowCustomViews);
            customMenuAdapter.SetEnabled(Resource.Id.action_data_alert, internalJSApiToolbarState.CanShowDataAlert);
            customMenuAdapter.SetEnabled(Resource.Id.action_refresh_data, internalJSApiToolbarState.CanRefreshData);
            // Exactly one of pause and resume is enabled at a time, both chosen from IsDataPaused.
            customMenuAdapter.SetEnabled(Resource.Id.action_pause_data_updates, !internalJSApiToolbarState.IsDataPaused);
            customMenuAdapter.SetEnabled(Resource.Id.action_resume_data_updates, internalJSApiToolbarState.IsDataPaused);
            customMenuAdapter.SetEnabled(Resource.Id.action_subscribe, internalJSApiToolbarState.CanShowSubscribe);
            customMenuAdapter.SetEnabled(Resource.Id.action_download, canShowDownload);
            customMenuAdapter.SetEnabled(Resource.Id.action_performance, internalJSApiToolbarState.CanShowPerformance);
        }

        /// <summary>
        /// Starts the render timer, then builds the web view client, publishes its load
        /// notifications through MessageManager and routes each one into the load handler; the
        /// chrome client handles location permission requests.
        /// </summary>
        private void InitializeWebView()
        {
            webViewLoadingRenderedTimerHandle = Analytics.Instance.TrackTime(Marker.WebViewLoadingRendered);
            webViewLoadingRenderedTimerHandle.Start();

            var observableWebViewClient = new ObservableWebViewClient
            {
                EnableWebViewAnalytics = true
            };

            disposable.Add(observableWebViewClient);
            MessageManager.Singleton.Publish(observableWebViewClient.LoadNotifications);

            // SelectMany with FromAsync runs HandleWebViewLoadNotification once per notification
            // and does not wait for the previous one; results come back on the main thread and
            // only the work matters, not the values.
            var loadSubscription = observableWebViewClient.LoadNotifications
                .SelectMany(notification => Observable.FromAsync(() => webViewLoadHandler.HandleWebViewLoadNotification(notification)))
                .ObserveOnMainThread().Subscribe();

            // Every URL the page tries to open is passed through the view model first.
            observableWebViewClient.SetShouldOverrideUrlLoading(url => ViewModel.ProcessUrlNavigation(url, false));
            disposable.Add(loadSubscription);

            WebView.SetWebViewClient(observableWebViewClient);

            chromeClient = new PermissionEnabledWebChromeClient(Activity);
            chromeClient.RequestLocationPermissions += RequestLocationPermissions;

            WebView.SetWebChromeClient(chromeClient);

            // Removes the event handler when disposable is disposed, so the chrome client stops
            // calling into this fragment.
            disposable.Add(new CallOnDispose(() =>
            {
                chromeClient.RequestLocationPermissions -= RequestLocationPermissions;
            }));
        }

        /// <summary>
        /// Asks for coarse location only; the answer arrives in OnRequestPermissionsResult with
        /// LocationPermissionRequestCode.
        /// </summary>
        private void RequestLocationPermissions()
        {
            RequestPermissions(new []{global::Android.Manifest.Permission.AccessCoarseLocation}, LocationPermissionRequestCode);
        }

        /// <summary>
        /// Results with other request codes go only to the base class.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, String[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            if (requestCode == LocationPermissionRequestCode)
            {
                chromeClient.HandlePermissionRequestResult(permissions, grantResults);
            }
        }

        /// <summary>
        /// Only with the native toolbar: registers the toolbar callback, creates an empty state so
        /// menu code can read it before the first update, and gives the web view the command
        /// handler.
        /// </summary>
        private void InitializeInternalJSApi()
        {
            if (ViewModel.ShouldShowNativeToolbar)
            {
                WebView.InitializeInternalJSApi(this, OnViewingToolbarUpdatedFromInternalJSApi);

                internalJSApiToolbarState = new ViewingToolbarState();
                WebView.SetSheetCommandHandler(ViewModel.CommandHandler);
            }
        }

        /// <summary>
        /// Called on the UI thread after recent-marking. On the first call with
        /// NavigateOnSiblingSheetSelection it loads ViewUrl; later calls, and view models that
        /// don't navigate, just report the view as rendered.
        /// </summary>
        private void InitialNavigation()
        {
            if (ViewModel == null || WebView == null)
            {
                return;
            }

            if (ViewModel.NavigateOnSiblingSheetSelection && initialVizLoad)
            {
                LoadUrl(ViewModel.ViewUrl);
                initialVizLoad = false;
            }
            else
            {
                ViewModel.OnViewRendered();
            }
        }

        /// <summary>
        /// Example: Reload passes OriginalUrl; if that is not the active view URL and no error is
        /// showing, no progress view or timer appears. A new timer replaces any pending one.
        /// </summary>
        private void ShowProgressView(string url)
        {
            if (ViewModel.IsActiveViewUrl(url) || errorView.IsVisible)
            {
                webViewLoadHandler.ShowProgressView();

                // Show the web view after a timeout.
                // Some vizzes won't trigger 'viz loaded' (or any other note) due to render errors
                // and we still want to show something to the user rather than an endless progress view.
                hideProgressViewDisposable.Disposable = Observable
                    .Timer(progressViewTimeout)
                    .ObserveOnMainThread()
                    .Subscribe(_ => ShowWebView());
            }
        }

        /// <summary>
        /// Reached from the progress timeout, from a successful load of a non-view URL, or from
        /// ViewRendered; clearing the timer first stops it from firing again.
        /// </summary>
        private void ShowWebView()
        {
            hideProgressViewDisposable.Disposable = null;

            AttachInternalJSApiInfrastructure();

            // This works around a lack of ability to control zoom levels in the WebView.
            // When reloading, we need to adjust the zoom level of the WebView once the reload occurs. Sadly, there's
            // no known way to do this currently. However, if we change the scale of a WebView's zoom, that will cause
            // a re-layout, which makes the viz appear properly.
            if (isReloading)
            {
                // On versions of Android Lollipop and after, that scaling causes a re-render or redraw. However, on
                // versions of Android prior to Lollipop, sadly it doesn't. For those versions, we want to scale
                // regardless. For non-lollipop versions, we want to rapidly call ZoomOut(). The call will cause a re-draw.
                // The API level for Lollipop is 21, for Android 5.0 Lollipop.
                if (!ViewModel.Capabilities.HandlesZoomedReload)
                {
                    if ((int)Build.VERSION.SdkInt >= 21)
                    {
                        WebView.ZoomBy(0.02f);
                    }
                    else
                    {
                        while (WebView.ZoomOut()) ;
                    }
                }

                // Cleared after the nudge, so later ShowWebView calls skip the zoom step.
                isReloading = false;
            }

            webViewLoadHandler.ShowWebView();
        }

        /// <summary>
        /// The JS API infrastructure is attached when the page is revealed, and only with the
        /// native toolbar.
        /// </summary>
        private void AttachInternalJSApiInfrastructure()
        {
            if (ViewModel.ShouldShowNativeToolbar)
            {
                WebView.AttachInternalJsApiInfrastructure();
            }
        }

        /// <summary>
        /// Only URLs that start with ViewUrl, ignoring case, are rewritten. Example: ViewUrl plus a
        /// query string, even in other letter case, matches, gets server-side rendering forced
        /// below API 21 and the no-toolbar parameter when the native toolbar is usable. Other URLs
        /// load unchanged.
        /// </summary>
        private void LoadUrl(string url)
        {
            // Progress is shown before the load begins, so the timeout counts from the request.
            ShowProgressView(url);

            var updatedUrl = url;
            if (ViewModel != null && updatedUrl.StartsWith(ViewModel.ViewUrl, StringComparison.OrdinalIgnoreCase))
            {
                if ((int)Build.VERSION.SdkInt < 21)
                {
                    updatedUrl = UrlParametersHelper.ForceServerSideRendering(updatedUrl);
                }

                if (ViewModel.Capabilities.CanUseNativeViewingToolbar)
                {
                    updatedUrl = UrlParametersHelper.InjectNoToolbarParameterIntoViewUrl(updatedUrl);
                }
            }

            WebView.LoadUrl(updatedUrl);
        }

        /// <summary>
        /// Returns null while the web view has no URL.
        /// </summary>
        public Uri GetCurrentUrl()
        {
            if (WebView.Url != null)
            {
                return new Uri(WebView.Url);
            }

            return null;
        }

        /// <summary>
        /// The flag makes ShowWebView apply the zoom nudge once the reload shows; progress is keyed
        /// on OriginalUrl.
        /// </summary>
        private void Reload()
        {
            isReloading = true;
            ShowProgressView(WebView.OriginalUrl);
            WebView.Reload();
        }

        private void EditSheet()
        {
            ViewModel.BeginAuthoring();
        }

        /// <summary>
        /// Every change of edit permission rebuilds the menu, which reads CanEditSheet itself.
        /// </summary>
        private void MarkSheetAsEditable(bool canEdit)
        {
            Activity.InvalidateOptionsMenu();
        }

        /// <summary>
        /// Nothing to do at load start; LoadUrl and Reload have already shown progress.
        /// </summary>
        public void OnWebViewLoadStarted(WebViewLoadNotification webViewLoadNotification)
        {
        }

        /// <summary>
        /// Cancels the pending timeout so it cannot reveal the web view over the error, shows the
        /// error view, and tracks the exception text and type name.
        /// </summary>
        public void OnWebViewLoadFailed(WebViewLoadNotification webViewLoadNotification)
        {
            hideProgressViewDisposable.Disposable = null;
            webViewLoadHandler.ShowErrorView(webViewLoadNotification.WebViewException);

            var eventProperties = new Dictionary<string, string>
            {
                {"Exception", webViewLoadNotification.WebViewException.ToString()},
                {"Type", webViewLoadNotification.WebViewException.GetType().Name}
            };
            WebView.NotifyError();
            Analytics.Instance.Track(Marker.WebViewLoadError, eventProperties);
        }

        /// <summary>
        /// For the active view URL a fresh timeout forces ViewRendered if the page never reports
        /// rendering; other URLs are shown at once. Either way the web view then hears of the
        /// successful load.
        /// </summary>
        public async Task OnWebViewLoadSucceeded(WebViewLoadNotification webViewLoadNotification)
        {
            // History clearing deferred from FinishAuthoring happens here, one load later.
            if (clearWebViewHistoryOnNextLoad)
            {
                WebView.ClearHistory();
                clearWebViewHistoryOnNextLoad = false;
            }

            if (ViewModel.IsActiveViewUrl(webViewLoadNotification.Uri.AbsoluteUri))
            {
                // Replaces the timer from ShowProgressView, so the ten seconds restart from load
                // completion.
                hideProgressViewDisposable.Disposable = Observable
                    .Timer(progressViewTimeout)
                    .ObserveOnMainThread()
                    .Subscribe(_ => ViewRendered());

                await ViewModel.OnViewLoaded();
            }
            else
            {
                ShowWebView();
            }

            WebView.NotifySuccessfulLoad();
        }

        /// <summary>
        /// The title stays blank with the native toolbar. When selection navigates, the previous
        /// render timer is aborted and a new one started, so each sheet load is timed on its own.
        /// </summary>
        private void OnChildSheetSelected(Sheet sheet)
        {
            Title = ViewModel.ShouldShowNativeToolbar ? "" : sheet.Name;

            if (ViewModel.NavigateOnSiblingSheetSelection)
            {
                webViewLoadingRenderedTimerHandle?.AbortTimer(true);
                webViewLoadingRenderedTimerHandle = Analytics.Instance.TrackTime(Marker.WebViewLoadingRendered);
                webViewLoadingRenderedTimerHandle.Start();

                LoadUrl(sheet.ViewUrl);
            }
            else
            {
                ViewModel.OnViewRendered();
            }
        }

        /// <summary>
        /// Precedence: leave authoring, then go back in web history, else leave the event unhandled
        /// for the host.
        /// </summary>
        protected override void OnBackPressed(BackKeyPressedEventArgs eventArgs)
        {
            if (ViewModel.IsAuthoring)
            {
                ViewModel.FinishAuthoring();
                eventArgs.IsHandled = true;
            }
            else if (WebView.CanGoBack())
            {
                WebBackForwardList history = WebView.CopyBackForwardList();
                // CurrentIndex - 1 is the entry GoBack will reach; if it is a domain URL the view
                // model is told before the web view moves.
                int index = history.CurrentIndex - 1;
                WebHistoryItem item = history.GetItemAtIndex(index);
                string historyUrl = item.Url;

                if (ViewModel.IsDomainUrl(historyUrl))
                {
                    ViewModel.GoBack(historyUrl);
                }

                WebView.GoBack();

                eventArgs.IsHandled = true;
            }
            else
            {
                eventArgs.IsHandled = false;
            }
        }

        /// <summary>
        /// Null states are ignored. Each update stops the render timer, stores the state and
        /// rebuilds the menu.
        /// </summary>
        private void OnViewingToolbarUpdatedFromInternalJSApi(ViewingToolbarState toolbarState)
        {
            if (toolbarState == null)
            {
                return;
            }

            webViewLoadingRenderedTimerHandle?.Stop();

            toolbarStateHasLoaded = true;
            internalJSApiToolbarState = toolbarState;
            Activity.InvalidateOptionsMenu();
        }

        /// <summary>
        /// Runs the command in the page with the shared cancellation source.
        /// </summary>
        public async Task SendSheetCommand(string command)
        {
            await WebView.EvaluateJavaScriptAsync(command, cancellationTokenSource);
        }

        /// <summary>
        /// Example: a page result of true arrives as the string with quotes, which matches;
        /// "false", an unquoted true or any other text passes false to action.
        /// </summary>
        public async void RequestSheetPermission(string command, Action<bool> action)
        {
            var result = await WebView.EvaluateJavaScriptAsync(command, cancellationTokenSource);

            // Result will be a string and will explicitly be in quotes.
            action.Invoke(result == @"""true""");
        }

        /// <summary>
        /// Rebuilds the menu for the authoring change and resets the title, blank with the native
        /// toolbar.
        /// </summary>
        public void OnAuthoringUpdated(bool isAuthoring)
        {
            Activity.InvalidateOptionsMenu();

            Title = ViewModel.ShouldShowNativeToolbar ? "" : ViewModel.CurrentSheet.Name;
        }

        /// <summary>
        /// Pushes the page's edit permission into the view model.
        /// </summary>
        public void UpdateViewModelCanEditSheet(bool canEdit)
        {
            ViewModel.OnCanEditSheetUpdated(canEdit);
        }

        public void UpdateAllowSave(bool allow)
        {
            // Intentionally ignore. Allow/disable Save option based on what the 
            // server determines can save instead.
        }

        public void UpdateAllowSaveAs(bool allow)
        {
            // Intentionally ignore. Allow/disable Save As option based on what the 
            // server determines can save instead.
        }

        /// <summary>
        /// Replaces the fragment in interactive_activity_fragment_layout and adds it to the back
        /// stack; export requests from it reach LaunchExportView on the main thread.
        /// CommitAllowingStateLoss lets the commit go through after state has been saved.
        /// </summary>
        public void LaunchViewDataView(string dataUrl)
        {
            if (dataUrl == null)
            {
                throw new ArgumentNullException("dataUrl");
            }

            var viewDataFragment = new ViewDataFragment(dataUrl);
            var subscription = viewDataFragment.LaunchExportViewNotification.ObserveOnMainThread()
                                               .Subscribe(LaunchExportView);
            disposable.Add(subscription);
            viewDataFragment.RetainInstance = true;

            Activity.SupportFragmentManager.BeginTransaction().Replace(Resource.Id.interactive_activity_fragment_layout, viewDataFragment)
                    .AddToBackStack(null).CommitAllowingStateLoss();
        }

        /// <summary>
        /// Queues a system download that carries the web view's cookies for the export URL and
        /// shows a notification while running and when done.
        /// </summary>
        public void LaunchExportView(string exportUrl)
        {
            if (exportUrl == null)
            {
                throw new ArgumentNullException("exportUrl");
            }

            var uri = global::Android.Net.Uri.Parse(exportUrl);
            if (uri == null)
            {
                throw new ArgumentException("Not a valid uri", "exportUrl");
            }

            var downloadManager = Context.GetSystemService(Context.DownloadService) as DownloadManager;
            if (downloadManager == null)
            {
                throw new OperationApplicationException("Can't load system DownloadManager");
            }

            Analytics.Instance.Track(Marker.Export);

            var request = new DownloadManager.Request(uri);
            request.AddRequestHeader("Cookie", CookieManager.Instance.GetCookie(exportUrl));
            request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
            downloadManager.Enqueue(request);
        }

        /// <summary>
        /// The scheme is lowercased before checks, so "MAILTO" still goes to SendEmail; other
        /// schemes, or none, open through a view intent and chooser.
        /// </summary>
        public void OpenExternal(string urlString)
        {
            if (urlString == null)
            {
                throw new ArgumentNullException("urlString");
            }

            var uri = global::Android.Net.Uri.Parse(urlString);
            if (uri == null)
            {
                throw new ArgumentException("Not a valid uri", "urlString");
            }

            var uriScheme = uri.Scheme?.ToLowerInvariant();
            Analytics.Instance.Track(Marker.LaunchExternal, "TypeOf", uriScheme);
            if (uriScheme == "mailto")
            {
                SendEmail(urlString);
                return;
            }

            var intent = new Intent(Intent.ActionView);
            intent.SetData(global::Android.Net.Uri.Parse(urlString));

            LaunchExternalActivity(intent, uriScheme, Strings.ChooseAnApplication, Strings.UnsupportedUrlErrorMessage);
        }

        public void LaunchAuthoring(string url)
        {
            // The handler goes with the native toolbar, which authoring hides: pages load plainly, not by sheet switch.
            WebView.SetSheetCommandHandler(null);
            // Goes through LoadUrl, so the progress view and URL rewriting apply to authoring
            // pages too.
            LoadUrl(url);
        }

        /// <summary>
        /// History is kept for now and cleared on the next successful load by
        /// OnWebViewLoadSucceeded.
        /// </summary>
        public void FinishAuthoring(string url)
        {
            LoadUrl(url);

            // Server sends both a loadUrl(blank) and FinishAuthoring call, which if we cleared the history right now
            // would wipe out the initial load.
            clearWebViewHistoryOnNextLoad = true;
        }

        public void WorkbookModified(bool modified)
        {
        }

        public void WorkbookSaveSucceeded()
        {
        }

        public void WorkbookSaveAsSucceeded()
        {
        }

        public void WorkbookSaveCancelled()
        {
        }

        /// <summary>
        /// Reveals the page, reports rendering, then clears history so back navigation starts from
        /// the rendered view.
        /// </summary>
        public void ViewRendered()
        {
            ShowWebView();

            ViewModel.OnViewRendered();
            WebView?.ClearHistory();
        }

        /// <summary>
        /// Marks the web view as being in error.
        /// </summary>
        public void VizUnhandledException()
        {
            WebView.NotifyError();
        }

        /// <summary>
        /// If the activity is gone or the view model or token source is missing, the app is reset.
        /// Otherwise it reauthenticates and reloads unless destroyed or cancelled meanwhile;
        /// cancellation is swallowed.
        /// </summary>
        public async Task AuthenticationRequired(string url)
        {
            try
            {

                if (Activity.IsDestroyed || ViewModel == null || cancellationTokenSource == null)
                {
                    ResetApp();
                    return;
                }

                await ViewModel.Reauthenticate(cancellationTokenSource.Token);

                if (IsDestroyed || cancellationTokenSource.Token.IsCancellationRequested)
                {
                    return;
                }

                Reload();
            }
            catch (OperationCanceledException)
            {
                // swallow
            }
        }

        /// <summary>
        /// Cancellation is swallowed and client errors are logged; other exceptions are not caught
        /// here.
        /// </summary>
        public async void TabSwitched(string tabName)
        {
            try
            {
                await ViewModel.OnTabSwitched(tabName);
            }
            catch (OperationCanceledException)
            {
                // swallow
            }
            catch (ClientException ex)
            {
                Log.Error(this, "An exception occurred during tab switch: {0}", ex);
            }
        }

        /// <summary>
        /// The URL is unescaped before parsing, so percent-encoded parts reach the email intent
        /// decoded.
        /// </summary>
        private void SendEmail(string urlString)
        {
            var uri = global::Android.Net.Uri.Parse(Uri.UnescapeDataString(urlString));
            var intent = EmailIntentHelper.GetEmailIntent(uri);

            LaunchExternalActivity(intent, uri.Scheme, Strings.SendEmail, Strings.EmailClientNotInstalled);
        }

        /// <summary>
        /// Opens a chooser when some installed app can handle the intent; otherwise shows a banner
        /// for 6.5 seconds, 6500 milliseconds.
        /// </summary>
        private void LaunchExternalActivity(Intent intent, string uriScheme, string activityChooserTitle, string activityNotExistErrorMessage)
        {
            var packageManager = Activity.PackageManager;
            if (intent.ResolveActivity(packageManager) != null)
            {
                StartActivity(Intent.CreateChooser(intent, activityChooserTitle));
            }
            else
            {
                BannerManager.CreateBanner(activityNotExistErrorMessage, (int)TimeSpan.FromSeconds(6.50).TotalMilliseconds).Show();
            }
        }

        /// <summary>
        /// Only the reload action is handled; any other action type does nothing.
        /// </summary>
        private void HandleBeigeWallErrorAction(BeigeWallErrorActionType actionType)
        {
            if (actionType == BeigeWallErrorActionType.ReloadView)
            {
                Reload();
            }
        }
    }
}
