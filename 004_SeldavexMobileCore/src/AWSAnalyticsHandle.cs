/*
 * Times one operation and reports it as an AWSAnalytics event, with the elapsed milliseconds under
 * TimedEvent. The stopwatch starts when the handle is built. Stop or Dispose ends the run and
 * sends one event unless AbortTimer(true) was set. Start restarts the clock so the same handle can
 * report again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Seldavex.Mobile.Core
{
    public sealed class AWSAnalyticsHandle : IAnalyticsHandle
    {
        private readonly Stopwatch timer = new Stopwatch();

        private bool abortTimer;
        private AWSAnalytics awsAnalytics;
        private string identifier;
        private IDictionary<string, string> table;

        public AWSAnalyticsHandle(AWSAnalytics awsAnalytics, string identifier, IDictionary<string, string> table = null)
        {
            this.awsAnalytics = awsAnalytics;
            this.identifier = identifier;

            if(table != null && table.Count > 0)
            {
                // Copied so AddOrUpdateData and the TimedEvent entry never write into the caller's
                // dictionary.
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
            // Resets elapsed time to zero and runs again, even after Stop, so the next Stop
            // reports a fresh interval.
            this.timer.Restart();
        }

        public void Stop()
        {
            // A second Stop without Start does nothing, so each run reports at most once.
            if(this.timer.IsRunning)
            {
                this.timer.Stop();
                // When aborted, the run still ends and nothing is sent.
                if(!this.abortTimer)
                {
                    // Any earlier "TimedEvent" value is replaced. One exists on a second report
                    // from the same handle after Start, or if the caller supplied that key.
                    this.table["TimedEvent"] = this.timer.ElapsedMilliseconds.ToString();
                    // With no AWSAnalytics the measurement is discarded.
                    awsAnalytics?.Track(this.identifier, this.table);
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

        public void Dispose()
        {
            if(this.timer.IsRunning)
            {
                Stop();
            }
        }

        #endregion
    }
}
