/*
 * Defines the analytics surface: streams of app-foreground, login and logout events with matching
 * publisher actions, a provider that records named events, timed events and exceptions, and a
 * disposable handle for timing one event. The enums below supply attribute keys and event markers.
 * InternalJSApi, for one, tracks each native toolbar action as Marker.NativeToolBar with the key
 * name of AnalyticsAttrKey.Action.
 */
using System;
using System.Collections.Generic;

namespace Seldavex.Mobile.Core
{
    public interface IAnalyticEventStreams
    {
        IObservable<System.Reactive.Unit> AppEnteredForeground { get; }
        IObservable<Tuple<string, string>> Logins { get; }
        IObservable<System.Reactive.Unit> Logouts { get; }
    }

    public interface IAnalyticEventPublishers
    {
        Action OnAppEnterForeground { get; }
        Action OnLogout { get; }
        /// <summary>
        /// Takes the same two strings that Logins emits as a Tuple.
        /// </summary>
        Action<string, string> OnLogin { get; }
    }

    public interface IAnalyticsProvider
    {
        void Initialize (string deviceID);

        void Identify (string identity);

        /// <summary>
        /// The identifier is a plain string, and the optional table of string values defaults to
        /// null.
        /// </summary>
        void Track (string identifier, IDictionary<string, string> table = null);

        /// <summary>
        /// Severity defaults to Error, and extra data is keyed by AnalyticsExAttrKey rather than by
        /// free strings.
        /// </summary>
        void Report (Exception exception, Analytics.SeverityLevel severityLevel = Analytics.SeverityLevel.Error, IDictionary<AnalyticsExAttrKey, string> extraData = null);

        void ConfigureAnalytics (bool enabled);

        /// <summary>
        /// The returned handle is IDisposable, so a timing can be scoped with a using block; it
        /// also exposes Start, Stop and extra data updates.
        /// </summary>
        IAnalyticsHandle TrackTime(string identifier, IDictionary<string, string> table = null);

        void OnResume ();

        void OnPause ();
    }

    public interface IAnalyticsHandle : IDisposable
    {
        void Start ();

        void Stop ();

        void AddOrUpdateData (string key, string value);

        void AbortTimer (bool abortTimer);
    }

    //
    // Analytics enum values start with value 0. These values are persisted on iOS.
    // Hence any further changes need to be appended to only the end of the existing
    // enum values.
    //

    public enum AnalyticsAttrKey
    {
        /// <summary>
        /// Callers pass these names through nameof, so renaming a member changes the key text that
        /// is sent: Action is sent as "Action".
        /// </summary>
        Action,
        Mode,
        Result,
        Type,
        ErrorMsg,
        WebViewLoadCondition
    }

    public enum AnalyticsExAttrKey
    {
        Context,
        Data1,
        Data2,
        Data3,
        Error,
        FailureReason,
        Where,
        ExceptionType
    }

    //
    // Marker enum values start with value 0. These values are persisted on Android.
    // Hence any further changes need to be appended to only the end of the existing
    // enum values.
    //

    public enum Marker
    {
        /// <summary>
        /// Markers are referenced by name, such as Marker.NativeToolBar, which InternalJSApi uses
        /// for every native toolbar action.
        /// </summary>
        Annotation,
        AppStartup,
        BackgroundFetchDidFinishEventsForSession,
        BackgroundPerformFetch,
        BackgroundPerformFetchCompletion,
        ChangePage,
        CommentsSession,
        CreateComment,
        CustomerSupportSetting,
        DeepLinking,
        DisplayMode,
        EditWorkSheet,
        Export,
        ExportExternal,
        FavoriteStateChanged,
        FavoriteWorkBooks,
        FavoriteWorkSheets,
        GetComments,
        HandleIntentUrl,
        LoginCustomSchemeRedirect,
        LoginScreenLoad,
        LoginTiming,
        LoginType,
        LogonRememberChanged,
        Logout,
        MemoryWarning,
        NativeToolBar,
        OAuthClient,
        OAuthPostAuthenticator,
        OAuthPreauthenticator,
        ObservableWebViewClient,
        Reauthentication,
        RedirectFromHttpsToHttp,
        RequestTimeOut,
        ResetApp,
        ResumingPreviousSessionFailed,
        RotateComments,
        RotateSheetNavigator,
        SamlWebViewLoadError,
        SaveWorkBook,
        SearchFilterSet,
        SendMail,
        ServerInfo,
        ServerNotTrusted,
        ServerParameters,
        SetFilter,
        SetSort,
        SheetImageCacheFreshness,
        SheetItemChange,
        SheetViewChanged,
        SiteSAMLUserNotFound,
        SiteSelected,
        TabSelected,
        UpdateChildSheets,
        UpdatePrimarySheets,
        UpdateSheetItemCacheTiming,
        UserImageCachedInMemory,
        UserImageCachedInMomory,
        ViewVizStateSnapshot,
        WebAuth,
        WebViewLoadError,
        WebViewLoading,
        WebViewLoadingRendered,
        WebViewSendCommandNull,
        AccountChange,
        Connection_Protocol_Fallback_Success,
        LandingLoginPage,
        LifecycleEvent,
        SerializationFailure,
        OnActivityResult,
        LaunchExternal
    }
}
