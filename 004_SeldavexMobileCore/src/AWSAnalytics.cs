/*
 * Sends app analytics events to Amazon Mobile Analytics as custom events tagged with the device
 * id. Initialize must run first, because it stores the device id and creates the manager that
 * Track, OnPause and OnResume call. Identify and Report turn their input into a string table and
 * pass it to Track. Track drops blacklisted identifiers, cuts names and values to fixed limits and
 * records the event. TrackTime hands timing to an AWSAnalyticsHandle, which reports back through
 * Track.
 */
using System;
using System.Collections.Generic;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.MobileAnalytics.MobileAnalyticsManager;

namespace Seldavex.Mobile.Core
{
    public class AWSAnalytics : IAnalyticsProvider
    {
        /// <summary>
        /// Cognito identity pool id used to build the credentials in Initialize, in the same US
        /// East 1 region the manager uses.
        /// </summary>
        private const string CognitoKey = "us-east-1:COGNITO_IDENTITY_POOL_ID";
        /// <summary>
        /// Attribute values longer than this are cut to their first 200 characters in Track, so the
        /// full exception text from Report arrives shortened.
        /// </summary>
        private const int MaxLength = 200;
        /// <summary>
        /// Attribute names longer than this are cut to their first 49 characters in Track.
        /// </summary>
        private const int MaxAttributeNameLength = 49;

        /// <summary>
        /// Null until Initialize runs.
        /// </summary>
        private MobileAnalyticsManager awsManager;
        /// <summary>
        /// Empty until Initialize; attached as the DeviceID attribute to every recorded event.
        /// </summary>
        private string deviceID;
        private string analyticsAppKey;
        /// <summary>
        /// Identifiers that Track drops without recording, matched by exact, case-sensitive string
        /// comparison.
        /// </summary>
        private ISet<string> blackListedMarker;

        public AWSAnalytics(string analyticsAppKey)
        {
            // Marker ids are unique and can be renamed. Check for instances
            // where we call Marker.Mark.Invoke and make sure not to track unwanted marker ids.
            blackListedMarker = new HashSet<string>
            {
                Marker.BackgroundPerformFetch.ToString(),
                Marker.BackgroundPerformFetchCompletion.ToString(),
                Marker.RotateSheetNavigator.ToString(),
                // In general only continue appending to this list with markers that have parameters.
            };

            this.deviceID = string.Empty;
            this.analyticsAppKey = analyticsAppKey;
        }

        #region IAnalyticsProvider implementation

        public void ConfigureAnalytics(bool enabled)
        {
            // Not supported so no implementation for now
        }

        public void Identify(string identity)
        {
            // Recorded as an event named UserID whose UserID attribute holds the identity; it goes
            // through Track, so it also gets the DeviceID attribute.
            string action = "UserID";
            var table = new Dictionary<string, string>() { { "UserID", identity } };

            Track(action, table);
        }

        public void Initialize(string deviceID)
        {
            this.deviceID = deviceID;

            //Initialize aws analytics
            var mobileAnalyticsConfig = new MobileAnalyticsManagerConfig();

            mobileAnalyticsConfig.AllowUseDataNetwork = true;
            mobileAnalyticsConfig.SessionTimeout = 10;

            // GetOrCreateInstance is keyed by the app key, so another Initialize with the same key
            // reuses the existing manager.
            awsManager = MobileAnalyticsManager.GetOrCreateInstance(this.analyticsAppKey, new CognitoAWSCredentials(CognitoKey, RegionEndpoint.USEast1), RegionEndpoint.USEast1, mobileAnalyticsConfig);
        }

        public void OnPause()
        {
            awsManager.PauseSession();
        }

        public void OnResume()
        {
            awsManager.ResumeSession();
        }

        public void Report(
            Exception exception,
            Analytics.SeverityLevel severityLevel = Analytics.SeverityLevel.Error,
            IDictionary<AnalyticsExAttrKey, string> extraData = null)
        {
            // Type holds the short class name and Exception the full ToString text, which Track
            // truncates to 200 characters.
            var table = new Dictionary<string, string>
            {
                { "Type", exception.GetType().Name },
                { "Exception", exception.ToString() },
            };

            if (extraData != null)
            {
                foreach (var item in extraData)
                {
                    // Keys are the enum names; a key that renders as Type or Exception replaces
                    // the entry set above.
                    table[item.Key.ToString()] = item.Value.ToString();
                }
            }

            // The event is named after the severity; an unmapped severity throws before anything
            // is recorded.
            Track(MapSeverityLevel(severityLevel), table);
        }

        public void Track(string identifier, IDictionary<string, string> table = null)
        {
            if (blackListedMarker.Contains(identifier))
            {
                return;
            }

            var customEvent = new CustomEvent(identifier);

            // DeviceID is added before the caller's entries.
            customEvent.AddAttribute("DeviceID", this.deviceID);

            if (table != null)
            {
                foreach (var item in table)
                {
                    var value = item.Value;
                    // Example: a 250-character value keeps only characters 0 to 199.
                    if (value != null && value.Length > MaxLength)
                        value = value.Substring(0, MaxLength);

                    var key = item.Key;
                    if (key != null && key.Length > MaxAttributeNameLength)
                        key = key.Substring(0, MaxAttributeNameLength);

                    // Null values are sent as empty strings.
                    customEvent.AddAttribute(key, value ?? string.Empty);
                }
            }

            awsManager.RecordEvent(customEvent);
        }

        public IAnalyticsHandle TrackTime(string identifier, IDictionary<string, string> table = null)
        {
            // The handle starts timing in its constructor, so the first measurement needs no Start
            // call.
            return new AWSAnalyticsHandle(this, identifier, table);
        }

        #endregion

        #region Internal helper methods
        private string MapSeverityLevel(Analytics.SeverityLevel severityLevel)
        {
            switch (severityLevel)
            {
                case Analytics.SeverityLevel.Warning:
                    return "Warning";
                case Analytics.SeverityLevel.Error:
                    return "Error";
                case Analytics.SeverityLevel.Critical:
                    return "Critical";
                default:
                    // Only Warning, Error and Critical map to event names; any other value ends
                    // Report with ArgumentException.
                    throw new ArgumentException("Invalid severity level used");
            }
        }
        #endregion
    }
}
