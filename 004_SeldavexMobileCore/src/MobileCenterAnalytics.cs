using System;
using System.Collections.Generic;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Sends events and errors to Visual Studio App Center. Initialize calls the platform-specific
    /// start-up delegate with the app key.
    /// </summary>
    public sealed class MobileCenterAnalytics : IAnalyticsProvider
    {
        private Action<string> platformInit;
        private string analyticsAppKey;

        public MobileCenterAnalytics(Action<string> platformInit, string analyticsAppKey)
        {
            this.analyticsAppKey = analyticsAppKey;
            this.platformInit = platformInit;
        }

        #region IAnalyticProvider implementation
        public void ConfigureAnalytics(bool enabled)
        {
            // The enable calls are not awaited, so the change may not have taken effect when this
            // method returns.
            Microsoft.AppCenter.Analytics.Analytics.SetEnabledAsync(enabled);
            Crashes.SetEnabledAsync(enabled);

            // Crash reports are sent without asking the user first.
            Crashes.ShouldAwaitUserConfirmation = () => false;
        }

        public void Identify(string identity)
        {
            var userInfo = new CustomProperties();
            // The property is cleared before being set, so any previous value is replaced.
            userInfo.Clear("userName");
            userInfo.Set("userName", identity);
            AppCenter.SetCustomProperties(userInfo);
        }

        public void Initialize(string deviceID)
        {
            this.platformInit(analyticsAppKey);

            // The device id is also recorded as "userName" until Identify is called with a real
            // identity.
            Identify(deviceID);

            var deviceInfo = new CustomProperties();
            deviceInfo.Clear("deviceId");
            deviceInfo.Set("deviceId", deviceID);
            AppCenter.SetCustomProperties(deviceInfo);

            ProcessCrashInformation();
        }

        public void Report(Exception exception,
            Analytics.SeverityLevel severityLevel = Analytics.SeverityLevel.Error,
            IDictionary<AnalyticsExAttrKey, string> extraData = null)
        {
            // Since crashes, popups, and unhandled exceptions can cause logs to be sent after app 
            // closure are already sent to the resolution file so we can skip sending to avoid duplicates.
            if (severityLevel == Analytics.SeverityLevel.Error)
                return;

            Dictionary<string, string> extra = null;

            if (extraData != null)
            {
                extra = new Dictionary<string, string>();

                foreach (var item in extraData)
                {
                    // A null value throws here.
                    extra[item.Key.ToString()] = item.Value.ToString();
                }
            }

            Crashes.TrackError(exception, extra);
        }

        public void Track(string identifier, IDictionary<string, string> table = null)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(identifier, table);
        }
        #endregion

        #region Helper methods
        private void ProcessCrashInformation()
        {
            Crashes.ShouldProcessErrorReport = report => true; // return true if the crash report should be processed, otherwise false.
        }
        #endregion
        public IAnalyticsHandle TrackTime(string identifier, IDictionary<string, string> table = null)
        {
            return new MobileCenterAnalyticsHandle(this, identifier, table);
        }

        public void OnResume()
        {
            // Not supported by App center so no implementation for now
        }

        public void OnPause()
        {
            // Not supported by App center so no implementation for now
        }
    }
}
