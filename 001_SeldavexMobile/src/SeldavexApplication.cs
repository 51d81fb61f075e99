/*
 * Sets up the app's process-wide services when Android creates the application: analytics,
 * logging, file system, cryptography, the navigation mediator, deep-link loading, OAuth-backed
 * HTTP sessions, WebView cookies and the sheet image cache. OnCreate runs these steps in a fixed
 * order because later steps read fields that earlier ones set. For example, the HTTP session
 * factory built for slim auth is used by the test shims and later by CreateAppSession. Sign-in
 * screens are driven by messages observed on the main thread. InitializeAppWithSlimAuth then
 * builds a session through AppDirector and hands a successful one to the mediator. A static
 * TaskCompletionSource records the first time UI becomes visible, and that event starts the
 * deep-link controller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Android.Accounts;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Provider;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Webkit;
using Android.Widget;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Client.SharedPlatform;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Core.Logging;
using Seldavex.Mobile.Resources;
using Seldavex.Mobile.UI;
using Seldavex.Mobile.ViewModel;

namespace Seldavex.Mobile
{
    /// <summary>
    /// Xamarin turns this attribute into the manifest's application element: backups are off, a
    /// large heap is requested and multi-window resizing is disabled.
    /// </summary>
    [Application(Label = "@string/app_name" , 
                 Icon = "@mipmap/icon", 
                 AllowBackup = false, 
                 LargeHeap = true,
                 ResizeableActivity = false,
                 Theme = "@style/Seldavex.Cyan",
                 Debuggable = false)]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UseStringInterpolation")]
    public class SeldavexApplication : Application, ISharedPreferencesOnSharedPreferenceChangeListener
    {
        /// <summary>
        /// Assigned at the start of OnCreate; every static accessor below dereferences it, so
        /// calling them before OnCreate throws NullReferenceException.
        /// </summary>
        private static SeldavexApplication instance;
        /// <summary>
        /// Shared threshold that the logging filter reads on every event; it starts at Error and
        /// may be changed by the customer support setting. LogWebViewClientEvent compares it with
        /// Debug.
        /// </summary>
        private static LogLevel maxLogLevel;
        private Mediator mediator;
        private LoadUriController loadUriController;
        private string webViewUserAgent;
        private SheetImageCacheHelper sheetImageCacheHelper;
        /// <summary>
        /// These four are set by InitializeSlimAuthDependencies. LoadTestShims later replaces
        /// httpClientSessionFactory with a wrapper, so every app session is created through the
        /// wrapped factory.
        /// </summary>
        private Seldavex.Mobile.Core.ICredentialStorage credentialStorage;
        private IOAuthTokenStorage oauthTokenStorage;
        private IHttpClientSessionFactory httpClientSessionFactory;
        private IHttpCookieManager httpCookieManager;

        public static Mediator Mediator => instance.mediator;
        public static LoadUriController LoadUriController => instance.loadUriController;

        /// <summary>
        /// The Lazy builds one AuthenticationErrors on first use; the same instance goes to the
        /// authenticator factory and to AppHttpSession, so subscribers here see the errors those
        /// objects raise.
        /// </summary>
        public static IObservable<ExceptionHolder> AuthenticationErrorsObserable => instance.authenticationErrors.Value.Errors;

        /// <summary>
        /// The false argument selects Lazy's non-locking mode; the single saved session created on
        /// first access is shared by the test shims and every AppHttpSession.
        /// </summary>
        private readonly Lazy<ISlimSavedSession> slimAuthSavedSession = new Lazy<ISlimSavedSession>(() => new SlimSavedSession(new UserSettings(), new SlimHttpServerPortalSessionDeserializer()), false);
        private readonly Lazy<AuthenticationErrors> authenticationErrors = new Lazy<AuthenticationErrors>(() => new AuthenticationErrors());
        /// <summary>
        /// Starts as Disposable.Empty so Dispose can always call Dispose on it, even if OnCreate
        /// never replaced it.
        /// </summary>
        private IDisposable webViewLoadNotificationSubscription = Disposable.Empty;
        /// <summary>
        /// Holds the current session's CancellationDisposable; assigning a new one disposes the
        /// previous one, which cancels its token.
        /// </summary>
        private readonly SerialDisposable sessionDisposable = new SerialDisposable();
        /// <summary>
        /// Stays CancellationToken.None until the first session starts; the metadata repository
        /// factory reads it through a lambda, so it always sees the latest token.
        /// </summary>
        private CancellationToken sessionCancellation = CancellationToken.None;
        /// <summary>
        /// Static and completed at most once; later TrySetResult calls return false and change
        /// nothing.
        /// </summary>
        private static TaskCompletionSource<Unit> uiVisibleTask = new TaskCompletionSource<Unit>();

        /// <summary>
        /// Lazy, so the controller is only built when the first sign-in screen needs to be shown.
        /// </summary>
        private Lazy<ServerConfigurationController> serverConfigurationController = new Lazy<ServerConfigurationController>(() => new ServerConfigurationController());

        /// <summary>
        /// The JNI constructor runs before OnCreate, so analytics and the unhandled-exception hook
        /// are in place before any other initialization.
        /// </summary>
        public SeldavexApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            InitializeAnalytics();
        }
        
        /// <summary>
        /// The order of the calls below matters: mediator before LoadUriController, networking
        /// before any HTTP client, the sheet image cache before the test shims, and the test shims
        /// last because they wrap the session factory.
        /// </summary>
        public override void OnCreate()
        {
            base.OnCreate();
            // Set before anything else so that static accessors and
            // CreateServerMetadataRepositoryFactory work during the later steps.
            instance = this;
            DeviceAttributes.ApplicationContext = this;

            InitializeLogging();
            InitializeFileSystem();
            InitializeCryptographyFactory();
            InitializeVectorResourcesSupport();
            InitializeMediator();
            InitializeLoadUriController();
            // The certificate callback is installed before InitializeSlimAuthDependencies creates
            // the first HTTP handler.
            InitializeNetworking();
            InitializeSlimAuthDependencies();
            InitializeWebkit();
            InitializeDateTimeFormatter();
            // Also fills webViewUserAgent, and the helper it builds is passed to the test shims
            // and to session metadata.
            InitializeSheetImageCacheHelper();
            LoadSettings();
            // This object is registered as the listener, so every preference change reaches
            // OnSharedPreferenceChanged for the life of the process.
            PreferenceManager.GetDefaultSharedPreferences(ApplicationContext).RegisterOnSharedPreferenceChangeListener(this);
            this.webViewLoadNotificationSubscription = SubscribeWebViewClientNotifications();
            InitializeSignInUISubscriptions();
            // Returns at once; the deletion runs on the thread pool.
            TryCleanupExternalStorage();
            LoadTestShims();
        }

        private void InitializeSlimAuthDependencies()
        {
            // A single AccountManager-backed store under this account type serves both as
            // credential storage and as the base for OAuth token storage.
            var secureStorage = new AccountManagerSecureStorage(AccountManager.Get(ApplicationContext), "com.Seldavex.SeldavexAppStore");
            var baseTokenStorage = OAuthTokenStorageFactory.CreateTokenStorage(secureStorage, ApplicationContext);

            this.credentialStorage = secureStorage;
            // FeatureFlags.ForegroundOAuthEnabled is read once here; a later change to the flag
            // does not rebuild this storage.
            this.oauthTokenStorage = new RestrictedOAuthTokenStorage(baseTokenStorage, FeatureFlags.ForegroundOAuthEnabled);

            // Passes the static instance, which OnCreate has already assigned by this point.
            var tupleOfFactoryAndCookieManager = InitializeHttpClientSessionFactory(this.oauthTokenStorage, ApplicationContext, SeldavexApplication.instance);
            this.httpClientSessionFactory = tupleOfFactoryAndCookieManager.Item1;
            this.httpCookieManager = tupleOfFactoryAndCookieManager.Item2;
        }

        private void LoadSettings()
        {
            UIFeatureFlags.LoadFromSettings(ApplicationContext);
            UIFeatureFlags.LoadInternalSettingsForNonReleaseBuildsOnly(ApplicationContext);
            LoadCustomerSupportSetting();
        }

        private void LoadCustomerSupportSetting()
        {
            // Recomputes the shared log threshold; the buffer keeps 600 events when customer
            // support is enabled and 5000 otherwise.
            maxLogLevel = CustomerSupportHandler.AdjustMaxLogLevel();
            MemoryLogAppender.Instance.MaxEventCount = FeatureFlags.CustomerSupportEnabled ? 600 : 5000;
        }

        /// <summary>
        /// Registers test handlers with the action server, each built on the live app dependencies,
        /// then wraps the session factory and starts listening.
        /// </summary>
        private void LoadTestShims()
        {
            var actionServer = Test.Shims.TestActionServer.Instance;
            // A WeakReference lets the shims reach the context without holding a strong reference
            // to it.
            var context = new WeakReference(ApplicationContext);
            var discoveryClient = new SlimPortalDiscoveryClient(this.httpClientSessionFactory.CreateClientSession());
            actionServer.Register(new Test.Shims.TestCore(new Test.Shims.SlimAuthLoginTestShim(this.credentialStorage, slimAuthSavedSession.Value, discoveryClient),
                                                          new Test.Shim.Android.DeviceInfoFetcher(), new Test.Shims.DeviceNetworkInfoFetcher()));
            actionServer.Register(new Test.Shims.TestMemory(new Test.Shim.Android.Memory()));
            actionServer.Register(new Test.Shims.TestStorage(new Test.Shim.Android.Storage(this.sheetImageCacheHelper)));
            actionServer.Register(new Test.Shims.TestFeatureFlags(new Test.Shim.Android.FeatureFlagHandler(context)));
            actionServer.Register(new Test.Shims.SlimTestTokenStorage(new Test.Shim.Android.TokenKeychainStorage(context), slimAuthSavedSession.Value));
            actionServer.Register(new Test.Shims.TestBackgroundRefresh(new Test.Shim.Android.BackgroundFetcher(this.sheetImageCacheHelper, slimAuthSavedSession.Value, this.httpClientSessionFactory, new AndroidPicassoImageFactory(ApplicationContext))));
            // From here on, CreateAppSession and every other caller get sessions from the test
            // factory, which receives both the action server and the previous factory.
            this.httpClientSessionFactory = new Test.Shims.TestHttpClientSessionFactory(actionServer, this.httpClientSessionFactory);

            // The shortcut sign-in saved a session and the shortcut sign-out cleared it: restart from the launcher,
            // which opens a saved session without a prompt and otherwise shows the sign-in screens.
            MessageManager.Singleton.GetObservable<TestShimShortcutSignInMessage>().Select(_ => Unit.Default)
                .Merge(MessageManager.Singleton.GetObservable<TestShimShortcutSignOutMessage>().Select(_ => Unit.Default))
                .ObserveOnMainThread().Subscribe(_ => (BaseActivity.VisibleActivity as BaseActivity)?.ResetApp());

            // Started only after all handlers are registered, so incoming requests find them.
            actionServer.StartSocketListener(new Test.Shims.SocketListener(), new Test.Shims.SocketClient());
        }

        private void InitializeNetworking()
        {
            CertificateValidation.InstallValidationCallback();
        }


        /// <summary>
        /// Both appenders receive every event that passes the filter.
        /// </summary>
        private void InitializeLogging()
        {
            Logger.Instance.Appenders.Add(ConsoleLogAppender.Instance);
            Logger.Instance.Appenders.Add(MemoryLogAppender.Instance);
            maxLogLevel = LogLevel.Error;
            // The filter lambda reads the static maxLogLevel on each event, so later changes take
            // effect without re-registering; with Error, only Error and higher pass.
            Logger.Instance.Filters.Add((string componentId, LogLevel level, string eventName) =>
            {
                return level >= maxLogLevel;
            });
        }

        private void InitializeWebkit()
        {
            // Below API 21, CookieSyncManager must exist before CookieManager is used.
            if ((int)Build.VERSION.SdkInt < 21) {
                CookieSyncManager.CreateInstance(this);
            }
            // Clears session cookies left in the WebView cookie store from an earlier process.
            CookieManager.Instance.RemoveSessionCookie();
        }

        private void InitializeDateTimeFormatter()
        {
            Strings.DateTimeFormatter = new AndroidDateTimeFormatter(ApplicationContext);
        }

        /// <summary>
        /// Reports only when an exception is present; args.Handled is not set here, so the
        /// runtime's default handling still follows.
        /// </summary>
        protected void ExternallyReportUnhandledException(object sender, RaiseThrowableEventArgs args)
        {
            if (args?.Exception != null)
            {
                Console.WriteLine("Seldavex App Unhandled Exception:");
                Analytics.Instance.Report(args.Exception, Analytics.SeverityLevel.Error);
            }
        }
        private void InitializeAnalytics()
        {
            // Hooked up in the constructor so exceptions thrown during OnCreate are reported too.
            AndroidEnvironment.UnhandledExceptionRaiser += this.ExternallyReportUnhandledException;

            // The Android ID becomes the analytics device id.
            string uniqueAndroidId = Settings.Secure.GetString(this.ApplicationContext.ContentResolver, Settings.Secure.AndroidId);
            
            // The provider is given a callback that starts App Center with its analytics and crash
            // modules, using the key it passes in.
            Analytics.Instance.AddProvider(new MobileCenterAnalytics(key =>
            {
                AppCenter.Start(key, typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Crashes));
            }, "<APP_CENTER_APP_SECRET>"));

            Analytics.Instance.AddProvider(new AWSAnalytics("<AWS_MOBILE_ANALYTICS_APP_ID>"));

            // Called after both providers are added. The app-startup timer started next is stopped
            // in the InitializeAppWithSlimAuth callback.
            Analytics.Instance.Initialize(privacyMode: Analytics.PrivacyMode.Internal,
                                          deviceId: uniqueAndroidId,
                                          logger: s => Console.WriteLine("{0}", s));

            // Create a timed track instance for app launch.
            Analytics.Instance.StartSingleInstanceTrackTimed(Marker.AppStartup, null);
        }

        private static void InitializeFileSystem()
        {
            // The root folder comes from the platform path; temp files go to a separate folder
            // below.
            FileSystem.RootFolder = new PlatformFolder(PlatformFolder.GetRootFolderPath(), new PlatformFileFactory());

            // create the temp folder if it doesn't already exist. 
            // We don't reply on it existing as Android might purge it.
            string tempFolder = Path.GetTempPath();
            if (!Directory.Exists(tempFolder))
            {
                Directory.CreateDirectory(tempFolder);
            }
            // Set only after the directory is known to exist.
            FileSystem.TempFolder = new PlatformFolder(tempFolder, new PlatformFileFactory());
        }

        private void InitializeCryptographyFactory()
        {
            RSACryptographyFactory.Current = new PlatformRSACryptographyFactory();
        }

        private void InitializeMediator()
        {
            // The mediator moves between screens through an activity-based transition manager.
            var viewTransitionManager = new ActivityTransitionManager(new ActivityTypes());
            this.mediator = new Mediator(viewTransitionManager);
        }

        /// <summary>
        /// A no-op passed as the background-fetch callback to ServerMetadataRepositoryFactory.
        /// </summary>
        private static void SetBackgroundFetchInterval(bool cachingAllowed)
        {
            // Currently there's no barckground fetch capabilities for Android.
        }

        private void InitializeLoadUriController()
        {
            // Server names in loaded links are resolved through DNS.
            var serverNameResolver = new LoadInteractiveViewJobParser(new Client.SharedPlatform.DnsResolver());
            this.loadUriController = new LoadUriController(serverNameResolver, 
                                                              this.mediator,
                                                              () => new ActivityTransitionContext(BaseActivity.VisibleActivity), 
                                                              () => DeepLinkingDependency.Instance);
            // Start is deferred until uiVisibleTask completes, meaning a server-picker screen or
            // the sheet navigator has been shown.
            uiVisibleTask.Task.ToObservable().Subscribe(() => this.loadUriController.Start());

            MessageManager.Singleton.GetObservable<DeepLinkingCancelMessage>().ObserveOnMainThread()
                .Subscribe((message) => 
            {
                // Shows the cancel reason now or queues it; once the message is done, the
                // in-progress flag is cleared on the thread pool and completion is published.
                BaseActivity.DisplayOrEnqueueMessage(message.Reason, () => 
                {
                    Task.Run(() => 
                    {
                        LoadUriController.IsDeepLinkingInProgress = false;
                        MessageManager.Singleton.Publish(new DeepLinkingErrorComplete());
                    

                    });
                });
            });

            // The progress screen shows while a link loads and closes after.
            MessageManager.Singleton.GetObservable<ShowProgressViewMessage>().Select(_ => Intents.ActionShowProgress)
                .Merge(MessageManager.Singleton.GetObservable<DismissProgressViewMessage>().Select(_ => Intents.ActionDismissProgress))
                .ObserveOnMainThread().Subscribe(action => BaseActivity.VisibleActivity?.StartActivity(new Intent(action).SetPackage(PackageName)));
            
        }
        private void InitializeSheetImageCacheHelper()
        {
            // The same pixel size is passed as both width and height below, giving square images.
            var actionMenuWidth = Resources.GetDimensionPixelSize(Resource.Dimension.grid_cell_image_square_dimension);

            // The user agent is kept in a field and also given to the image cache.
            webViewUserAgent = WebViewUtilities.UpdateUserAgentString();

            // GetDir creates the private directory if it is missing and returns it.
            var cacheDir = global::Android.App.Application.Context.GetDir("sheetImageStorage", FileCreationMode.Private);
            // The Directory methods are passed as delegates, so the helper checks, moves and
            // deletes folders through them.
            this.sheetImageCacheHelper = new SheetImageCacheHelper(GetImageMetricsForDevice(),
                                                                   new AndroidPicassoImageFactory(global::Android.App.Application.Context), 
                                                                   OfflineLocalWebServer.Instance, 
                                                                   actionMenuWidth, 
                                                                   actionMenuWidth, 
                                                                   webViewUserAgent,
                                                                   cacheDir.AbsolutePath,
                                                                   Directory.Exists,
                                                                   Directory.Move,
                                                                   Directory.Delete,
                                                                   true);
        }
        
        /// <summary>
        /// Each message carries its own stream of load notifications; Merge flattens them all into
        /// one subscription, which Dispose later releases.
        /// </summary>
        private IDisposable SubscribeWebViewClientNotifications()
        {
            return MessageManager.Singleton.GetObservable<IObservable<WebViewLoadNotification>>().Merge().Subscribe(LogWebViewClientEvent);
        }

        private void LogWebViewClientEvent(WebViewLoadNotification notification)
        {
            // Does nothing unless the threshold is Debug; cookie values are never written, only
            // EMPTY or VALUE_PRESENT.
            if (maxLogLevel == LogLevel.Debug)
            {
                var uri = notification.Uri.AbsoluteUri;

                var logMessage = new Java.Lang.StringBuilder();
                logMessage.Append("Uri: ").Append(uri);
                // Cookies for the loaded URI are listed by name only.
                var cookies = CookieManager.Instance.GetCookies(notification.Uri);
                foreach (Cookie cookie in cookies)
                {
                    logMessage.Append(", Cookie: ").Append(cookie.Name).Append("=").Append(String.IsNullOrWhiteSpace(cookie.Value) ? "EMPTY" : "VALUE_PRESENT");
                }

                if (notification.WebViewException != null)
                {
                    // Adds the exception type name and message when the load failed.
                    logMessage.Append(", ErrorType: ").Append(notification.WebViewException.GetType().Name).Append(", Error: ").Append(notification.WebViewException.Message);
                }

                Log.Trace("WebViewLoadNotification", logMessage.ToString());
            }
        }

        /// <summary>
        /// Converts pixels to density-independent units: 1080×1920 pixels at density 3.0 gives
        /// 360×640.
        /// </summary>
        private ImageMetrics GetImageMetricsForDevice()
        {
            var displayMetrics = Resources.DisplayMetrics;
            double devicePixelRatio = displayMetrics.Density;

            var width = Convert.ToInt32(displayMetrics.WidthPixels / devicePixelRatio);
            var height = Convert.ToInt32(displayMetrics.HeightPixels / devicePixelRatio);
            var isTablet = DeviceAttributes.IsTablet();

            return ImageMetrics.GetImageMetricsForDevice(width, height, devicePixelRatio, isTablet);
        }


        /// <summary>
        /// Each factory reads sessionCancellation through the lambda, so it picks up the token of
        /// whichever session is current.
        /// </summary>
        public static ServerMetadataRepositoryFactory CreateServerMetadataRepositoryFactory()
        {
            return new ServerMetadataRepositoryFactory(instance.sheetImageCacheHelper,
                                                       () => instance.sessionCancellation,
                                                       SetBackgroundFetchInterval);
        }

        public static InteractiveViewCapabilitiesFactory CreateInteractiveViewCapabilitiesFactory()
        {
            return new InteractiveViewCapabilitiesFactory(NativeToolbarPlatform.Android);
        }


        /// <summary>
        /// Only the WebView notification subscription is released here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.webViewLoadNotificationSubscription.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Every changed key goes to UIFeatureFlags; the customer support key also recomputes the
        /// log threshold and buffer size.
        /// </summary>
        public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
        {
            UIFeatureFlags.UpdateFlag(sharedPreferences, key);
            if (String.Equals(key, "uiCustomerSupport"))
            {
                this.LoadCustomerSupportSetting();
            }
        }

        /// <summary>
        /// Recursively deletes the external cache directory on the thread pool. A missing directory
        /// or denied access is only logged; any other failure is reported as a warning tagged with
        /// this class name.
        /// </summary>
        private void TryCleanupExternalStorage()
        {
            Task.Run(() => {
                try
                {
                    // delete the cache dir used by the sheet image cleanup

                    if (this.ExternalCacheDir != null) 
                    {
                        Directory.Delete(this.ExternalCacheDir.AbsolutePath, recursive: true);
                    }
                }
                catch (Exception e)
                {
                    Log.Error(this, "Failed to cleanup external storage: {0}", e);

                    // these exceptions are examples of user actions that we can't control, so don't report them.
                    var exceptionsWeDontCareAbout = (e is DirectoryNotFoundException ||
                                                     e is UnauthorizedAccessException);

                    if (!exceptionsWeDontCareAbout)
                    {
                        Analytics.Instance.Report(e, Analytics.SeverityLevel.Warning, new Dictionary<AnalyticsExAttrKey, string>()
                        {
                            { AnalyticsExAttrKey.Where, this.GetType().ToString() },
                        });
                    }
                }
            });
        }

        private void CleanupTempImageFolder()
        {
            // Clears the temporary folder used by the Picasso image factory.
            AndroidPicassoImageFactory.ClearTempFolder();
        }

        public static String LoginViewModelStoreKey
        {
            private set;
            get;
        }

        /// <summary>
        /// Initializes the HTTP client session factory.
        /// </summary>
        /// <returns>The HTTP client session factory.</returns>
        /// <param name="context">Context.</param>
        private Tuple<IHttpClientSessionFactory, IHttpCookieManager> InitializeHttpClientSessionFactory(IOAuthTokenStorage tokenStorage, Context context, SeldavexApplication application)
        {
            // The handler factory's cookie manager is used twice: it is passed to the OAuth
            // handler and returned, so both share one cookie store.
            var httpMessageHandlerFactory = ConfigurableHttpMessageHandlerFactory.Create();

            Log.Debug(this, "Creating an HttpClientSessionFactory with {0}.", httpMessageHandlerFactory.GetType().Name);
            // The primary id is derived from the device identifier held in token storage.
            var primaryDeviceId = SlimOAuthClientIdentifiers.GetPrimaryIdentifier(tokenStorage.DeviceIdentifer);
            var sessionFactory = new HttpClientSessionFactory(new OAuthHttpMessageHandlerFactory(httpMessageHandlerFactory, tokenStorage, primaryDeviceId, httpMessageHandlerFactory.CookieManager));
            return Tuple.Create<IHttpClientSessionFactory, IHttpCookieManager>(sessionFactory, httpMessageHandlerFactory.CookieManager);
        }

        /// <summary>
        /// Each sign-in message is answered on the main thread by building a view model around the
        /// message's TaskCompletion and showing the matching screen.
        /// </summary>
        private void InitializeSignInUISubscriptions()
        {
            // subscribe to the pick server connection message
            MessageManager.Singleton.GetObservable<PickServerMessage>().ObserveOnMainThread().Subscribe((PickServerMessage message) =>
            {
                var connectionViewModel = new SlimServerPortalConnectionViewModel(new SlimPortalDiscoveryClient(message.HttpSession), new SharedPreferencesRecentServerList(ApplicationContext), message.TaskCompletion);
                this.serverConfigurationController.Value.DisplayConnectionView(connectionViewModel);
                // The server picker counts as visible UI, so this can release the deep-link
                // controller's start.
                uiVisibleTask.TrySetResult(Unit.Default);
            });

            // subscribe to a local login message
            MessageManager.Singleton.GetObservable<NeedLocalCredentialsMessage>().ObserveOnMainThread().Subscribe((NeedLocalCredentialsMessage message) =>
            {
                // The credential storage lets the local sign-in screen save what the user enters.
                var localAuthViewModel = new LocalAuthenticationViewModel(message.ServerUri, message.Username, false, this.credentialStorage, message.TaskCompletion);
                this.serverConfigurationController.Value.DisplayLocalAuthenticationView(localAuthViewModel);
            });

            //subscribe to select site message
            MessageManager.Singleton.GetObservable<SelectSiteMessage>().ObserveOnMainThread().Subscribe((SelectSiteMessage message) =>
            {
                var siteSelectionViewModel = new SiteSelectionViewModel(message.Sites, message.TaskCompletion);
                this.serverConfigurationController.Value.DisplaySiteSelectionView(siteSelectionViewModel);
            });

            //subscribe to SAML login message.
            MessageManager.Singleton.GetObservable<NeedSamlCredentialsMessage>().ObserveOnMainThread().Subscribe((NeedSamlCredentialsMessage message) =>
            {
                var samlAuthenticationViewModel = new SamlAuthenticationViewModel(message.ServerUri, message.PreauthenticationUrl, message.TaskCompletion);
                this.serverConfigurationController.Value.DisplaySamlAuthenticationView(samlAuthenticationViewModel);
            });

            //subscribe to site-level SAML login message
            MessageManager.Singleton.GetObservable<NeedSamlForSiteCredentialsMessage>().ObserveOnMainThread().Subscribe((NeedSamlForSiteCredentialsMessage message) =>
            {
                var samlAuthenticationViewModel = new SamlAuthenticationViewModel(message.ServerUri, message.PreauthenticationUrl, message.TaskCompletion);
                this.serverConfigurationController.Value.DisplaySamlForSiteAuthenticationView(samlAuthenticationViewModel);
            });

            //subscribe to SAML username message.
            MessageManager.Singleton.GetObservable<NeedSiteSamlUsernameMessage>().ObserveOnMainThread().Subscribe((NeedSiteSamlUsernameMessage message) =>
            {
                var siteSamlUsernameViewModel = new SiteSamlUsernameViewModel(message.ServerUri, message.TaskCompletion);
                this.serverConfigurationController.Value.DisplaySiteSamlUsernamePromptView(siteSamlUsernameViewModel);
            });

            // subscribe to signin complete message
            MessageManager.Singleton.GetObservable<AuthenticationCompletedMessage>().ObserveOnMainThread().Subscribe(_ =>
            {
                // When authentication completes, whatever sign-in screen is showing is dismissed.
                this.serverConfigurationController.Value.DismissView();
            });
        }

        /// <summary>
        /// AppDirector receives two factories, one for an empty session and CreateAppSession, and
        /// calls back with the resulting session view model.
        /// </summary>
        public void InitializeAppWithSlimAuth()
        {
            var appDirector = new AppDirector(() => new EmptySession(), this.CreateAppSession);

            appDirector.Direct((sessionViewModel) =>
            {
                // The startup timer stops before the fake-session check, so timing ends even when
                // no navigator is shown.
                Analytics.Instance.StopSingleInstanceTrackTimed(Marker.AppStartup, false);
                if (sessionViewModel is FakeSessionViewModel) 
                {
                    return;
                }

                this.DisplaySheetNavigator(sessionViewModel);
            });
        }

        /// <summary>
        /// Each call builds a new client session and authenticator factory, so app sessions never
        /// share an HTTP session.
        /// </summary>
        private IAppSession CreateAppSession(bool requireSavedSession)
        {
            var sessionClient = this.httpClientSessionFactory.CreateClientSession();

            var authFactory = new AuthenticatorSlimFactory(sessionClient, this.credentialStorage, this.oauthTokenStorage, this.httpCookieManager, authenticationErrors.Value);

            // Each call creates a fresh token and publishes it; assigning the new source to
            // sessionDisposable cancels the previous session's token.
            Action cancelPreviousSessionAction = (() =>
            {
                var cancelationSource = new CancellationDisposable();
                this.sessionCancellation = cancelationSource.Token;
                this.sessionDisposable.Disposable = cancelationSource;
            });

            Func<ServerUri, Task> clearCredentials = async (serverUri) =>
            {
                await authFactory.ClearCredentials(serverUri);
            };

            //Session clear Image
            IImageFactory imageFactory = new AndroidPicassoImageFactory(global::Android.App.Application.Context);

            // Disposing the current source first cancels in-flight work for the session before the
            // image caches and temp folder are cleared.
            Func<Task> clearImageCache = async ()=>
            {
                this.sessionDisposable.Disposable.Dispose();
                await this.sheetImageCacheHelper.ClearCache();

                (imageFactory as AndroidPicassoImageFactory)?.ClearPicassoCache();
                CleanupTempImageFolder();
            };

            Action clearWebViewCache = () => {
                // Posted to the main looper because the cached WebView is discarded from whatever
                // thread calls this action.
                var handler = new global::Android.OS.Handler(Looper.MainLooper);
                handler.Post(new Java.Lang.Runnable(()=> InteractiveWebViewKeeper.DiscardCachedWebView())); 
            };

            // Current implementation of AppHttpSession is tailored strictly for slim auth. 
            return new AppHttpSession(sessionClient, slimAuthSavedSession.Value, new SavedSitesInfo(new UserSettings()), authFactory, new HttpServerSiteSwitcherFactory(sessionClient), imageFactory, CreateServerMetadataRepositoryFactory(), cancelPreviousSessionAction, clearCredentials, clearImageCache, clearWebViewCache, requireSavedSession, CreateInteractiveViewCapabilitiesFactory(), authenticationErrors.Value);
        }

        /// <summary>
        /// Sign-in success is handed to the mediator with the visible activity as the transition
        /// context, then the UI is marked visible.
        /// </summary>
        private void DisplaySheetNavigator(ISessionViewModel sessionViewModel)
        {
            // dispatch the login command to the mediator on the main thread.
            Scheduler.Schedule(MainQueueScheduler.Instance, () =>
           {
               var loginCommand = new SignInSucceededCommand(sessionViewModel.Repository, sessionViewModel, new ActivityTransitionContext(BaseActivity.VisibleActivity));
               this.mediator.Handle(loginCommand);
               uiVisibleTask.TrySetResult(Unit.Default);
           });
        }

        private void InitializeVectorResourcesSupport()
        {
            // Lets AppCompat load vector drawables from resources.
            AppCompatDelegate.CompatVectorFromResourcesEnabled = true;
        }
       
    }
}
