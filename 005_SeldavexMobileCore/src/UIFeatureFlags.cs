/*
 * Copies UI feature switches from the app's default shared preferences into the static
 * FeatureFlags properties. The static constructor sets hard defaults first. Because it runs before
 * any static member of the class is used, a later LoadFromSettings or
 * LoadInternalSettingsForNonReleaseBuildsOnly call overwrites those defaults rather than being
 * overwritten by them. Both loaders pass each preference key through UpdateFlag, which maps one
 * key to one flag. UpdateFlag is public, so it can also be called for a single key that changed at
 * runtime.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Preferences;
using Android.Content.PM;
using Java.Lang;

namespace Seldavex.Mobile.Core
{
    public sealed class UIFeatureFlags
    {
        // Note: If you add a new flag here and want to have it be able to be updated at runtime,
        // you must also add it to UpdateFlag below
        private UIFeatureFlags()
        {
        }

        /// <summary>
        /// These are the baseline values until preferences are loaded. Analytics feedback is the
        /// only flag on by default, matching the true fallback UpdateFlag uses for uiAnalytics.
        /// </summary>
        static UIFeatureFlags()
        {
            FeatureFlags.AnalyticsFeedback              = true;
            FeatureFlags.DisplayTouchHighlightsAlways   = false;
            FeatureFlags.CustomerSupportEnabled         = false;
            FeatureFlags.ForegroundOAuthEnabled         = false;
            FeatureFlags.OfflineModeEnabled             = false;
            FeatureFlags.AndroidHttpClientEnabled       = false;
            FeatureFlags.ScrollAwayEnabled              = false;
            FeatureFlags.AuthoringEnabled               = false;
            FeatureFlags.GalleryButtonEnabled           = false;

            FeatureFlags.IsCommentingMockDataEnabled    = false;
            FeatureFlags.IsCommentingMentionsEnabled    = false;
            FeatureFlags.IsCommentingDeleteEnabled      = false;
            FeatureFlags.WebAuthEnabled                 = false;
            FeatureFlags.RecordVideoEnabled             = false;
            FeatureFlags.WebViewDebugEnabled            = false;
        }

        /// <summary>
        /// Loads the flags read in every build. When a preference is absent, each key falls back to
        /// the same default the static constructor sets.
        /// </summary>
        public static void LoadFromSettings(Context applicationContext)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(applicationContext);

            UpdateFlag(sharedPreferences, "uiAnalytics");
            UpdateFlag(sharedPreferences, "uiFingerTips");
            UpdateFlag(sharedPreferences, "uiCustomerSupport");
            UpdateFlag(sharedPreferences, "uiWebAuth");
        }

        /// <summary>
        /// Loads the internal flags from the same preferences file. The method itself does no build
        /// check, so the caller decides when it runs.
        /// </summary>
        public static void LoadInternalSettingsForNonReleaseBuildsOnly(Context applicationContext)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(applicationContext);

            UpdateFlag(sharedPreferences, "uiUrlParams");
            UpdateFlag(sharedPreferences, "uiForegroundOAuth");
            UpdateFlag(sharedPreferences, "uiOfflineMode");
            UpdateFlag(sharedPreferences, "uiAndroidHttpClient");
            UpdateFlag(sharedPreferences, "uiScrollAwayNavBar");
            UpdateFlag(sharedPreferences, "uiAuthoring");
            UpdateFlag(sharedPreferences, "uiGalleryButton");

            UpdateFlag(sharedPreferences, "uiCommentingMockData");
            UpdateFlag(sharedPreferences, "uiCommentingMentions");
            UpdateFlag(sharedPreferences, "uiCommentingDelete");
            UpdateFlag(sharedPreferences, "uiWebViewDebug");

            // This key sets CustomerSupportRequestBodyEnabled, which the static constructor gives
            // no default, so this class assigns it only when this method runs.
            UpdateFlag(sharedPreferences, "uiSupportRequestBody");
        }

        /// <summary>
        /// Reads one preference and assigns it to the matching flag, using the key string both to
        /// choose the case and as the preference name. A key with no case, such as a misspelled
        /// one, falls through the switch and changes nothing.
        /// </summary>
        public static void UpdateFlag(ISharedPreferences sharedPreferences, string key)
        {
            if (sharedPreferences == null)
            {
                throw new ArgumentNullException("sharedPreferences");
            }
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            try
            {
                switch (key)
                {
                    case "uiAnalytics":
                        FeatureFlags.AnalyticsFeedback = sharedPreferences.GetBoolean("uiAnalytics", true);
                        break;
                    case "uiFingerTips":
                        FeatureFlags.DisplayTouchHighlightsAlways = sharedPreferences.GetBoolean("uiFingerTips", false);
                        break;
                    case "uiCustomerSupport":
                        FeatureFlags.CustomerSupportEnabled = sharedPreferences.GetBoolean("uiCustomerSupport", false);
                        break;
                    case "uiSupportRequestBody":
                        FeatureFlags.CustomerSupportRequestBodyEnabled = sharedPreferences.GetBoolean("uiSupportRequestBody", false);
                        break;
                    case "uiUrlParams":
                        // URL parameters are kept as a trimmed string rather than a bool. The
                        // null-conditional keeps a null result as null instead of throwing, and an
                        // absent preference gives an empty string.
                        FeatureFlags.WebViewUrlParameters = sharedPreferences.GetString("uiUrlParams", string.Empty)?.Trim();
                        break;
                    case "uiForegroundOAuth":
                        FeatureFlags.ForegroundOAuthEnabled = sharedPreferences.GetBoolean("uiForegroundOAuth", false);
                        break;
                    case "uiOfflineMode":
                        FeatureFlags.OfflineModeEnabled = sharedPreferences.GetBoolean("uiOfflineMode", false);
                        break;
                    case "uiAndroidHttpClient":
                        FeatureFlags.AndroidHttpClientEnabled = sharedPreferences.GetBoolean("uiAndroidHttpClient", false);
                        break;
                    case "uiScrollAwayNavBar":
                        FeatureFlags.ScrollAwayEnabled = sharedPreferences.GetBoolean("uiScrollAwayNavBar", false);
                        break;
                    case "uiAuthoring":
                        FeatureFlags.AuthoringEnabled = sharedPreferences.GetBoolean("uiAuthoring", false);
                        break;
                    case "uiGalleryButton":
                        FeatureFlags.GalleryButtonEnabled = sharedPreferences.GetBoolean("uiGalleryButton", false);
                        break;
                    case "uiCommentingMockData":
                        FeatureFlags.IsCommentingMockDataEnabled = sharedPreferences.GetBoolean("uiCommentingMockData", false);
                        break;
                    case "uiCommentingMentions":
                        FeatureFlags.IsCommentingMentionsEnabled = sharedPreferences.GetBoolean("uiCommentingMentions", false);
                        break;
                    case "uiCommentingDelete":
                        FeatureFlags.IsCommentingDeleteEnabled = sharedPreferences.GetBoolean("uiCommentingDelete", false);
                        break;
                    case "uiWebAuth":
                        FeatureFlags.WebAuthEnabled = sharedPreferences.GetBoolean("uiWebAuth", false);
                        break;
                    // uiRecordVideo is read only when a caller passes this key directly, since
                    // neither loader above lists it.
                    case "uiRecordVideo":
                        FeatureFlags.RecordVideoEnabled = sharedPreferences.GetBoolean("uiRecordVideo", false);
                        break;
                    case "uiWebViewDebug":
                        FeatureFlags.WebViewDebugEnabled = sharedPreferences.GetBoolean("uiWebViewDebug", false);
                        break;
                }
            } catch (ArgumentException e)
            {
                // Tags the report with this class and the key being read, so the failing
                // preference can be identified.
                Dictionary<AnalyticsExAttrKey, string> exAttr = new Dictionary<AnalyticsExAttrKey, string>
                {
                    {AnalyticsExAttrKey.Where, "UIFeatureFlags"},
                    {AnalyticsExAttrKey.Context, key},
                   
                };

                Analytics.Instance.Report(e, Analytics.SeverityLevel.Error, exAttr);
            }
        }
    }   
}
