/*
 * Adapts the static Xamarin Insights API to the app's IAnalyticsProvider interface and wraps
 * Insights timing handles as IAnalyticsHandle objects. Initialize calls the platform delegate with
 * the app key, identifies the device and subscribes a handler that purges pending startup-crash
 * reports. Identify and Report normalise their input into string dictionaries before passing it
 * on. Report forwards only Warning, Error and Critical, and ConfigureAnalytics sets three Insights
 * switches from one flag.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;

using Xamarin;
using Seldavex.Mobile.Analytics;
using Seldavex.Mobile.Api.Diagnostics.RemoteLogging.Private;
using Seldavex.Mobile.Rest;
using Seldavex.Mobile.Api;
using Seldavex.Mobile.Api.Diagnostics.RemoteLogging;
using Seldavex.Mobile.Fetcher;
using Seldavex.Mobile.Id;

namespace Seldavex.Mobile.Core
{
    public sealed class XamarinAnalytics : IAnalyticsProvider
    {
        Action<string> platformInit;
        string analyticsAppKey;

        public XamarinAnalytics(Action<string> platformInit, string analyticsAppKey)
        {
            this.analyticsAppKey = analyticsAppKey;
            this.platformInit = platformInit;
        }

        public void ConfigureAnalytics(bool enabled)
        {
            // Each switch is the inverse of enabled, so passing false disables collection,
            // transmission and exception catching together.
            Insights.DisableCollection = enabled == false;
            Insights.DisableDataTransmission = enabled == false;
            Insights.DisableExceptionCatching = enabled == false;
        }

        // Set up the user identity used for insights
        public void Identify(string identity)
        {
            // ensure this is all lowercase and trimmed, to improve chance of matching
            // previously stored users in their user collection.
            identity = identity.Trim().ToLowerInvariant();

            // The same normalised identity fills all three traits; for example, " ABC " is sent as
            // "abc" for the name, last name and email.
            var identityInformation = new Dictionary<string, string> {
                { Insights.Traits.Name, identity },
                { Insights.Traits.LastName, identity },
                { Insights.Traits.Email, identity }
            };
            // Only traits are sent here; the device id is given as the identifier in Initialize.
            Insights.Identify(null, identityInformation);
        }

        // Initialize analytics
        public void Initialize(string deviceID)
        {
            // Must be done on the platform side of things
            platformInit(analyticsAppKey);

            // This runs after platformInit has received the app key; the device id becomes the
            // identifier, and no traits are sent.
            Insights.Identify(deviceID, null);

            PushStartupCrashInformation();
        }

        public void Report(Exception exception, Analytics.SeverityLevel severityLevel = Analytics.SeverityLevel.Error, IDictionary<AnalyticsExAttrKey, string> extraData = null)
        {
            // Any other severity is dropped without a report, so MapSeverityLevel's throwing
            // default is never reached from here.
            if (severityLevel == Analytics.SeverityLevel.Warning || severityLevel == Analytics.SeverityLevel.Error || severityLevel == Analytics.SeverityLevel.Critical)
            {
                Dictionary<string, string> extraDataTranslated = null;
                if (extraData != null)
                {
                    extraDataTranslated = new Dictionary<string, string>();
                    foreach (var keyValue in extraData)
                    {
                        // Keys and values are converted with ToString. When two keys give the same
                        // string, the last one wins, and a null value throws.
                        extraDataTranslated[keyValue.Key.ToString()] = keyValue.Value.ToString();
                    }
                }
                Insights.Report(exception, extraDataTranslated, MapSeverityLevel(severityLevel));
            }
        }

        public void Track(string identifier, IDictionary<string, string> table = null)
        {
            Insights.Track(identifier, table);
        }

        private void PushStartupCrashInformation()
        {
            // Purge all pending crash information for startup crashes.
            Insights.HasPendingCrashReport += (sender, isStartupCrash) =>
            {
                if (isStartupCrash)
                {
                    // Wait blocks the raising thread until the purge ends; pending reports not
                    // marked as startup crashes are left alone.
                    Insights.PurgePendingCrashReports().Wait();
                }
            };
        }

        private Insights.Severity MapSeverityLevel(Analytics.SeverityLevel severityLevel)
        {
            // The initial Warning is always overwritten by a valid case, and any other level
            // throws ArgumentException.
            Insights.Severity xamarinLogSeverityLevel = Insights.Severity.Warning;

            switch (severityLevel)
            {
                case Analytics.SeverityLevel.Warning:
                    xamarinLogSeverityLevel = Insights.Severity.Warning;
                    break;
                case Analytics.SeverityLevel.Error:
                    xamarinLogSeverityLevel = Insights.Severity.Error;
                    break;
                case Analytics.SeverityLevel.Critical:
                    xamarinLogSeverityLevel = Insights.Severity.Critical;
                    break;
                default:
                    throw new ArgumentException("Invalid severity level used");
            }

            return xamarinLogSeverityLevel;
        }

        IAnalyticsHandle IAnalyticsProvider.TrackTime(string identifier, IDictionary<string, string> table)
		{
            return new XamarinAnalyticsHandle(Insights.TrackTime(identifier, table));
        }

        public void OnResume()
        {
        }

        public void OnPause()
        {
        }
    }

    /// <summary>
    /// Once Stop or Dispose clears the handle, every later call does nothing. The parameterless
    /// constructor makes a wrapper that does nothing from the start.
    /// </summary>
    public sealed class XamarinAnalyticsHandle : IAnalyticsHandle, IDisposable
    {
        private ITrackHandle handle;

        public XamarinAnalyticsHandle() { }

        public XamarinAnalyticsHandle(ITrackHandle handle)
        {
            this.handle = handle;
        }

        public void Start()
        {
            if(this.handle != null)
            {
                this.handle.Start();
            }
        }

        public void Stop()
        {
            if (this.handle != null)
            {
                this.handle.Stop();
                this.handle = null;
            }
        }

        public void AbortTimer(bool abortTimer)
        {
            // The abortTimer flag is ignored, so aborting behaves exactly like Stop.
            Stop();
        }

        public void AddOrUpdateData(string key, string value)
        {
            if (this.handle != null)
            {
                // Data added after Stop or Dispose is silently discarded because the handle is
                // then null.
                this.handle.Data[key] = value;
            }
        }

        public void Dispose()
        {
            if (this.handle != null)
            {
                this.handle.Dispose();
                this.handle = null;
            }
        }
    }
}
