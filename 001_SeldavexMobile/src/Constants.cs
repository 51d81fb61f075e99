/*
 * Gathers compile-time settings. These are the account type and authenticator service names,
 * resource references in @type/name form, and two analytics app id key names. The rest are a
 * feedback form address, anonymous analytics privacy mode and a Debuggable flag set to false.
 * Being const, each value is copied into calling code when that code is compiled.
 */
using Microsoft.AppCenter;
using static Seldavex.Mobile.Core.Analytics;

namespace Seldavex.Mobile
{
    public static class Constants
    {
        public const string AccountType = "com.Seldavex.SeldavexAppStore";
        public const string AccountAuthenticatorService = "com.Seldavex.SeldavexAppStore.AccountAuthenticatorService";
        public const string AccountAuthenticatorResource = "@xml/authenticator";
        public const string AnalyticsAppIdKeyMobileCenter = "APPCENTER_APP_SECRET";
        public const string AnalyticsAppIdKeyAWS = "AWS_ANALYTICS_APP_ID";
        public const string Icon = "@mipmap/icon";
        public const string FeedbackUrl = "https://docs.google.com/forms/d/FEEDBACK_FORM_ID/viewform";
        public const PrivacyMode AnalyticsMode = PrivacyMode.Anonymous;
        public const string AppNameResource = "@string/app_name";
        public const bool Debuggable = false;
    }
}
