/*
 * Singleton front for a list of analytics providers. It sends tracking, timing, identification,
 * error reports and lifecycle calls to every added provider, but only while Enabled, which needs
 * both a successful Initialize and the enabled flag. Providers must be added before Initialize,
 * which initializes each one and then pushes the enabled state to them; the Enabled setter pushes
 * it again on change. Privacy mode decides whether identities and server details are passed on.
 * Single-instance timers keep one open handle per marker under a lock.
 */
namespace Seldavex.Mobile.Core
{
    using Domain;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class Analytics
    {
        static readonly Analytics analytics = new Analytics();

        /// <summary>
        /// Open handles keyed by marker; each key may be present at most once, and all access
        /// happens under a lock on this dictionary.
        /// </summary>
        volatile Dictionary<Marker, AnalyticsHandle> singleInstanceEvents = new Dictionary<Marker, AnalyticsHandle>();
        private bool initialized;
        private bool enabled = true;
        private List<IAnalyticsProvider> providers = new List<IAnalyticsProvider>();

        public enum PrivacyMode
        {
            // Production environment, analytics collected are 100% specific to the user (privacy mode = internal)
            Internal = 0,

            // Pre-release environments - all user identifying information is purged from global event/error telemetry
            Anonymous = 1,
        }

        public enum SeverityLevel
        {
            // Any event that should be  monitored/investigated at a later date but is not blocking to the user.
            // Can also be used for handled exceptions
            Warning = 0,

            // A non-fatal error that has prevented an operation requested by the user
            Error = 1,

            // A fatal error that requires app restart.
            Critical = 2
        }

        private Analytics()
        {
        }

        /// <summary>
        /// Static and shared; it stays a no-op until Initialize receives a non-null logger.
        /// </summary>
        internal static Action<string> Logger = _ => { };

        public static Analytics Instance
        {
            get { return analytics; }
        }

        public IAnalyticEventPublishers Publish => AnalyticEvents.Instance.Publishers;

        public void AddProvider(IAnalyticsProvider provider)
        {
            // Only providers added before Initialize are initialized by it; nothing initializes
            // providers added later.
            this.providers.Add(provider);
        }

        public void Initialize(PrivacyMode privacyMode, string deviceId, Action<string> logger = null)
        {
            // Proceeds only until one attempt succeeds, and never while a debugger is attached, so
            // debugging sessions leave analytics disabled.
            if (!this.initialized && !System.Diagnostics.Debugger.IsAttached)
            {
                // Privacy and DeviceId are kept even if a provider then fails to initialize.
                this.Privacy = privacyMode;
                this.DeviceId = deviceId;

                if (logger != null)
                {
                    Logger = logger;
                }

                try
                {
                    foreach (var provider in this.providers)
                    {
                        provider.Initialize(this.DeviceId);
                    }

                    this.initialized = true;

                    // Called after initialized is set because ConfigureAnalytics does nothing
                    // until then.
                    this.ConfigureAnalytics();
                }
                catch (Exception ex)
                {
                    // Leaving initialized false keeps Enabled false and lets a later Initialize
                    // retry every provider, including those that already succeeded.
                    this.initialized = false;
                    Logger("Failed to start analytics: " + ex);
                }
            }
        }

        public PrivacyMode Privacy { get; private set; }

        public string DeviceId { get; private set; }

        public void Identify(string identity)
        {
            // Identities reach providers only in Internal mode; Anonymous mode drops them.
            if (this.Enabled && this.Privacy == PrivacyMode.Internal)
            {
                foreach (var provider in this.providers)
                {
                    provider.Identify(identity);
                }
            }
        }

        public void StartSingleInstanceTrackTimed(Marker identifier, IDictionary<string, string> table = null)
        {
            lock (this.singleInstanceEvents)
            {
                var handle = this.TrackTime(identifier, table);
                // Add throws if this marker was started and not yet stopped, so a second start
                // fails instead of replacing the first timer.
                this.singleInstanceEvents.Add(identifier, handle);
            }
        }

        public void StopSingleInstanceTrackTimed(Marker identifier, bool abortTimer = false)
        {
            lock (this.singleInstanceEvents)
            {
                // Stopping an unknown or already stopped marker does nothing.
                if (this.singleInstanceEvents.ContainsKey(identifier))
                {
                    if (abortTimer == true)
                        this.singleInstanceEvents[identifier].AbortTimer(abortTimer);

                    this.singleInstanceEvents[identifier].Dispose();
                    // Removing the entry lets the same marker be started again.
                    this.singleInstanceEvents.Remove(identifier);
                }
            }
        }

        public void Track(Marker identifier, IDictionary<string, string> table = null)
        {
            if (this.Enabled)
            {
                foreach (var provider in this.providers)
                {
                    provider.Track(identifier.ToString(), table);
                }    
            }
           
            // The log line is written whenever a table is given, even while analytics is disabled;
            // without a table nothing is logged.
            if (table != null)
            {
                try
                {
                    // Example: table { A = 1, B = 2 } logs "__Track: <marker>: A = 1, B = 2"; an
                    // exception while reading the table is logged with its message instead of
                    // escaping.
                    var tableDetails = string.Join(", ", table.Select(kvp => kvp.Key + " = " + kvp.Value));
                    Logger("__Track: " + identifier + ": " + tableDetails);
                }
                catch (Exception e)
                {
                    Logger("__Track: " + identifier + ": failed to track event - " + e.Message);
                }
            }
        }

        public void Track(Marker identifier, string key, string value)
        {
            // Unlike the table overload, this one writes no log line while disabled, because it
            // never calls that overload.
            if (this.Enabled)
            {
                Track(identifier, new Dictionary<string, string> { { key, value } });
            }
        }

        public AnalyticsHandle TrackTimeServerLogon(Uri serverUri, string site, bool rememberMe)
        {
            Dictionary<string, string> table = null;

            // The scheme comparison ignores case, so HTTPS and https both mark the logon as
            // secure.
            var isHttps = string.Equals("https", serverUri.Scheme, StringComparison.OrdinalIgnoreCase);
            
            // Booleans are stored through interpolation as True or False.
            if (this.Privacy == PrivacyMode.Internal)
            {
                table = new Dictionary<string, string>
                {
                    { "Server", serverUri.Host },
                    { "Site", site },
                    { "Secure", $"{isHttps}" },
                    { "RememberCredentials", $"{rememberMe}" }
                };
            }
            else
            {
                var serverOrDefault = string.Empty;

                // Anonymous mode hides the host: a host containing the public service domain
                // reports that domain, any other host reports Private Server, and Site is left
                // out.
                if (serverUri.Host.ToLowerInvariant().Contains("online.seldavex.com"))
                {
                    serverOrDefault = "online.seldavex.com";
                }
                else
                {
                    serverOrDefault = "Private Server";
                }

                table = new Dictionary<string, string> { { "Server", serverOrDefault }, { "Secure", $"{isHttps}" }, { "RememberCredentials", $"{rememberMe}" } };
            }

            return TrackTime(Marker.LoginTiming, table);
        }

        public AnalyticsHandle TrackTime(Marker identifier, IDictionary<string, string> table = null)
        {
            if (this.Enabled)
            {
                // Starts one timer per provider and gathers them into a single handle under the
                // marker's name.
                return new AnalyticsHandle(this.providers.Select(
                        provider => provider.TrackTime(identifier.ToString(), table))
                    .ToList(), identifier.ToString());
            }

            // While disabled, no provider timer starts; the handle only carries the name and the
            // table.
            return new AnalyticsHandle(identifier.ToString(), table);
        }

        public void Report(Exception exception, SeverityLevel severityLevel = SeverityLevel.Error, IDictionary<AnalyticsExAttrKey, string> extraData = null)
        {
            if(this.Enabled)
            {
                // Only Error severity is written to Logger; Warning and Critical go to the
                // providers alone.
                if (severityLevel == SeverityLevel.Error)
                    Logger(exception.ToString());

                foreach (var provider in this.providers)
                {
                    provider.Report(exception, severityLevel, extraData);
                }    
            }
        }

        public bool Enabled
        {
            get
            {
                // Both flags are needed, so setting Enabled to true before a successful Initialize
                // still reads false.
                return this.initialized && this.enabled;
            }
            set
            {
                // Providers are reconfigured only when the flag changes, and not at all before
                // initialization.
                if (this.enabled != value)
                {
                    this.enabled = value;
                    this.ConfigureAnalytics();
                }
            }
        }

        public void OnResume()
        {
            if (this.Enabled)
            {
                foreach (var provider in this.providers)
                {
                    provider.OnResume();
                }
            }
        }

        public void OnPause()
        {
            if (this.Enabled)
            {
                foreach (var provider in this.providers)
                {
                    provider.OnPause();
                }
            }
        }

        void ConfigureAnalytics()
        {
            if (this.initialized)
            {
                foreach (var provider in this.providers)
                {
                    // Passes the combined Enabled value, so providers see false whenever the flag
                    // is off.
                    provider.ConfigureAnalytics(this.Enabled);
                }
            }
        }

        public static string RoundUpToNearestBucket(decimal value, decimal baseValue)
        {
            // Example: value 23 with base 10 gives 2.3, ceiling 3, bucket 30; value 20 stays 20;
            // value -23 gives -20. A base of 0 throws DivideByZeroException.
            var bucket = Math.Ceiling(value / baseValue) * baseValue;

            // Yes ToString("F0") is on purpose - the F0 prevents formatting in scientific notation!
            // Also note: the D / E prefixes also are documented, but will also use scientific notation
            return bucket.ToString("F0");
        }
    }
}
