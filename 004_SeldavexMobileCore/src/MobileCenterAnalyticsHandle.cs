using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Times one operation and reports it once through MobileCenterAnalytics when it stops.
    /// </summary>
    public sealed class MobileCenterAnalyticsHandle : IAnalyticsHandle
    {
        private readonly Stopwatch timer = new Stopwatch();

        private bool abortTimer;
        private MobileCenterAnalytics analytics;
        private string identifier;
        private IDictionary<string, string> table;

        public MobileCenterAnalyticsHandle(MobileCenterAnalytics analytics, string identifier, IDictionary<string, string> table = null)
        {
            this.analytics = analytics;
            this.identifier = identifier;

            if (table != null && table.Count > 0)
            {
                // The table is copied so the caller's dictionary is never changed.
                this.table = new Dictionary<string, string>(table);
            }
            else
            {
                this.table = new Dictionary<string, string>();
            }
            this.timer.Start();
        }

        public void Start()
        {
            this.timer.Restart();
        }

        public void Stop()
        {
            if (this.timer.IsRunning)
            {
                this.timer.Stop();
                if(!this.abortTimer)
                {
                    // Any earlier "TimedEvent" value is replaced. One exists on a second report
                    // after Start, or if the caller supplied that key.
                    this.table["TimedEvent"] = this.timer.ElapsedMilliseconds.ToString();
                    analytics?.Track(this.identifier, this.table);
                }
            }
        }

        public void AbortTimer(bool abortTimer)
        {
            this.abortTimer = abortTimer;
        }

        public void AddOrUpdateData(string key, string value)
        {
            this.table[key] = value;
        }

        #region IDisposable implementation

        /// <summary>
        /// Disposing a running handle reports it, unless the timer was aborted.
        /// </summary>
        public void Dispose()
        {
            if (this.timer.IsRunning)
            {
                this.Stop();
            }
        }

        #endregion
    }
}
